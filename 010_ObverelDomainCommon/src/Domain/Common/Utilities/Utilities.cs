using System.Data;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using Microsoft.Data.SqlClient;

using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Processing;

using Obverel.Domain.Common.ExtensionMethods;

namespace Obverel.Domain.Common.Utilities
{
    public static class Utilities
    {
        #region Private Fields
        /// <summary>
        /// Matches a line holding only GO, with optional surrounding whitespace. \s also consumes
        /// the \r of CRLF endings.
        /// </summary>
        private const string _sqlGoDelimiterPattern = @"^\s*GO\s*$";
        #endregion

        #region Utility Delegate Definitions
        /// <summary>
        /// Matches the shape of int.TryParse and similar methods, so they can be passed directly as
        /// parsers.
        /// </summary>
        public delegate bool TryParseFunc<T>(string value, out T parsedResult);
        #endregion

        #region Application String Representation Methods
        /// <summary>
        /// The whole command is lowercased, including the property name, so "LastName" becomes
        /// "lastname" followed by the direction name.
        /// </summary>
        public static string GenerateSortCommand(this string propertyName, Globals.Globals.SortDirection sortDirection)
        {
            string sortCommand = $"{propertyName} {sortDirection}";
            return sortCommand.ToLowerInvariant();
        }

        /// <summary>
        /// Generates a string representation of a binary expression which can be used as a filter predicate against a given collection, list, datatable, etc.
        /// </summary>
        /// <typeparam name="T">The generic type of the given object/object collection which is being filtered.</typeparam>
        /// <param name="filterCommandExpression">The linq expression which embodies the filter to be applied against the associated object/collection (i.e., generic type instance)
        /// which is being filtered.</param>
        /// <returns>A string-based representation of the given filter command which can be embedded into a subsequent string-based command.</returns>
        /// <remarks>
        /// Since this method simply relies upon extensions methods to produce the associated output - most of the required documentation for this method also applies against the
        /// extension method which produces the actual string representation of the given expression.  For a much more detailed explanation of the output of this method -- please
        /// see the documentation for the ToSqlString extension method which is defined for "Linq Binary Expressions".
        /// </remarks>
        public static string GenerateFilterCommand<T>(this Expression<Func<T, bool>> filterCommandExpression)
        {
            return filterCommandExpression.GenerateTextRepresentation();
        }
        #endregion

        #region Random Object Generation Methods
        /// <summary>
        /// The length is picked in [minLength, maxLength], and the defaults give exactly 100
        /// characters. Padding fills up to Capacity, not to the picked length. A seed longer than
        /// that length therefore yields a result at least as long as the seed.
        /// </summary>
        public static string GenerateRandomLengthText(string initialRandomText = null, int minLength = 100, int maxLength = 100)
        {
            // Seeded from the clock, so calls made close together can get the same seed and the
            // same text.
            var randomNumberGenerator = new Random((int)DateTime.Now.Ticks);
            var textBuffer = new StringBuilder(capacity: randomNumberGenerator.Next(minLength, maxLength + 1));

            if ((string.IsNullOrWhiteSpace(initialRandomText) == false) && (initialRandomText.Length <= maxLength))
            {
                textBuffer.AppendFormat(initialRandomText);
            }

            int remainingCharactersCountInCapacity = textBuffer.Capacity - textBuffer.Length;

            if (remainingCharactersCountInCapacity > 0)
			{
                // 65 to 90 are the allowed ASCII values
                for (int charIndex = 0; charIndex < remainingCharactersCountInCapacity; charIndex++)
                {
                    // Next excludes its upper bound, so values run 65 to 90, the letters A to Z.
                    int nextASCIICharValue = randomNumberGenerator.Next(65, 91);
                    textBuffer.Append(Convert.ToChar(nextASCIICharValue));
                }
            }

            return textBuffer.ToString();
        }
		#endregion

		#region CyberSecurity Protection Methods
		/// <summary>
		/// Matches a quote, literal or %27, followed directly by "or", with each letter literal or
		/// percent-encoded, ignoring case. Null input throws from IsMatch.
		/// </summary>
		public static bool DoesInputContainSqlInjection(string input)
		{
			// **** VERIFY THAT THE INPUT STRING DOES NOT CONTAIN SQL INJECTION COMMANDS ****
			var sqlInjectionFilter = new Regex(@"\w*((\%27)|(\'))((\%6F)|o|(\%4F))((\%72)|r|(\%52))", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			return sqlInjectionFilter.IsMatch(input);
		}

		/// <summary>
		/// Matches &lt; and a later &gt; on the same line, literal or as %3C/%3E, with at least one
		/// character between them. Null input throws.
		/// </summary>
		public static bool DoesInputContainCrossSiteScripting(string input)
		{
			// **** VERIFY THAT THE INPUT STRING DOES NOT CONTAIN CROSS SITE SCRIPTING COMMANDS ****
			var crossSiteScriptingFilter = new Regex(@"((\%3C)|<)[^\n]+((\%3E)|>)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
			return crossSiteScriptingFilter.IsMatch(input);
		}
        #endregion

        #region ZipArchive (i.e., Zip Compression Utilities) Methods
        /// <summary>
        /// Null input returns null, and an empty sequence returns a valid empty archive. Keys
        /// become entry names, so duplicate keys give duplicate entries. A null value throws on
        /// Length.
        /// </summary>
        public static async Task<Byte[]> CompressKeyValuePairEnumerableToZipArchiveByteArrayAsync(IEnumerable<KeyValuePair<string, byte[]>> enumerable,
            CompressionLevel compressionLevel = CompressionLevel.Optimal)
        {
            Byte[] zipUtilityCompressionByteArray = null;

            if (enumerable != null)
            {
                // Create Zip Archive File within MemoryStream
                using (var zipArchiveMemoryStream = new MemoryStream())
                {
                    // leaveOpen keeps the memory stream readable after the archive is disposed.
                    using (var zipArchive = new ZipArchive(zipArchiveMemoryStream, ZipArchiveMode.Create, leaveOpen: true))
                    {
                        foreach (var keyValuePair in enumerable)
                        {
                            var zipEntry =
                                    zipArchive.CreateEntry(keyValuePair.Key, compressionLevel);

                            using (Stream entryStream = zipEntry.Open())
                            {
                                await entryStream.WriteAsync(keyValuePair.Value, 0, keyValuePair.Value.Length);
                            }
                        }
                    }

                    // ZipArchive object MUST BE DISPOSED *BEFORE* dumping zipArchiveMemoryStream to byte array...
                    zipUtilityCompressionByteArray = zipArchiveMemoryStream.ToArray();
                }


            }

            return zipUtilityCompressionByteArray;
        }
        #endregion

        #region Reflection, Resource-Retrieval and Reader-Related Methods
        /// <summary>
        /// Null or empty text returns null without calling the parser, and so does a failed parse.
        /// </summary>
        public static T? TryParse<T>(string value, TryParseFunc<T> parser)
            where T : struct
        {
            T? result = null;

            if (string.IsNullOrEmpty(value) == false)
            {
                T parsedValue;

                if (parser(value, out parsedValue))
                {
                    result = parsedValue;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when the assembly, the name or the resource is missing. Manifest resource
        /// names are case-sensitive. StreamReader detects a BOM, else it reads UTF-8.
        /// </summary>
        public static string ReadTextResource(Assembly resourceAssembly, string resourceName)
        {
            string resourceTextData = null;

            if ((resourceAssembly != null) && (string.IsNullOrEmpty(resourceName) == false))
            {
                using (Stream resourceStream = resourceAssembly.GetManifestResourceStream(resourceName))
                {
                    if (resourceStream != null)
                    {
                        using (var reader = new StreamReader(resourceStream))
                        {
                            resourceTextData = reader.ReadToEnd();
                        }
                    }
                }
            }

            return resourceTextData;
        }

        /// <summary>
        /// DBNull is checked before the getter because typed getters such as GetInt32 throw on
        /// DBNull.
        /// </summary>
        public static T GetReaderColumnValueOrDefault<T>(IDataReader reader, int columnIndex, Func<int, T> columnRetrievalFunc, T defaultValueIfColumnIsDBNull)
        {
            T retrievedColumnValue = reader.IsDBNull(columnIndex)
                                         ? defaultValueIfColumnIsDBNull
                                         : columnRetrievalFunc(columnIndex);

            return retrievedColumnValue;
        }
        #endregion

        #region Database Execution Methods
        /// <summary>
        /// Example Usage:
        /// 
        /// Utilities.ExecuteProcedureCommandToProduceResultSet(connectionString,
		///    connection =>
		///    {
		///        var sqlCommand = new SqlCommand(storedProcedureName, connection)
		///        {
		///            CommandType = CommandType.StoredProcedure
		///        };
		///
		///        // SqlServer REQUIRED input parameter
		///        var parameter = sqlCommand.Parameters.Add("@inSomeParamName", SqlDbType.NVarChar);
		///        parameter.Value = "someMString";
		///
		///        parameter = sqlCommand.Parameters.Add("@outSomeParamName", SqlDbType.NVarChar);
		///        parameter.Direction = ParameterDirection.Output;
		///
		///        return sqlCommand;
		///    }, reader =>
		///    {
		///        int someMInt = (int)reader["SOME_M_INT"];
		///        string someMString = (string)reader["SOME_M_STRING"];
		///        bool someMBool = (bool)reader["SOME_M_BOOL"];
		///
		///        return new
		///        {
		///           AnonObjectVal1 = someMInt,
		///           AnonObjectVal2 = someMString,
		///           AnonObjectVal3 = someMBool
		///        });
		///
		/// </summary>
		/// <param name="resultSetGenerator">The mapping method which is producing a typed result set from the associated data reader based upon reading this data readers' current row data.</param>
		public static IEnumerable<T> ExecuteProcedureCommandToProduceResultSet<T>(string connectionString, Func<SqlConnection, SqlCommand> commandGenerator, Func<IDataReader, IEnumerable<T>> resultSetGenerator,
            CommandBehavior commandBehavior = CommandBehavior.SingleResult)
        {
            // The reader and connection close when this method returns, so resultSetGenerator must
            // materialize its rows. A lazy iterator would read from a closed reader.
            using (var connection = new SqlConnection(connectionString))
            {
                // commandGenerator must bind the command to the given connection; the connection
                // opens only after the command is built.
                using (var command = commandGenerator(connection))
                {
                    connection.Open();

                    using (var dataReader = command.ExecuteReader(commandBehavior))
                    {
                        var resultSet = resultSetGenerator(dataReader);
                        return resultSet;
                    }
                }
            }
        }

        /// <summary>
        /// AddWithValue infers each SQL type from the CLR value's type.
        /// </summary>
        private static SqlCommand GenerateSqlCommandForParameterSet(SqlConnection sqlConnection, string commandText, IDictionary<string, object> parameters,
            CommandType commandType = CommandType.Text)
        {
            var command = new SqlCommand(commandText, sqlConnection) { CommandType = commandType };

            parameters.ForEachIfNonEmpty((parameter, index) =>
            {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            });

            return command;
        }
        #region "ExecuteScalar" Method Group
        /// <summary>
        /// Without parameters, a plain text command is built. The result is cast directly, so a
        /// DBNull result throws. So does the null from an empty result when TResult is a value
        /// type.
        /// </summary>
        public static TResult ExecuteCommandToProduceScalarResult<TResult>(string connectionString, string commandText, IDictionary<string, object> commandParameters = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                using (SqlCommand command = commandParameters != null
                                                ? GenerateSqlCommandForParameterSet(connection, commandText, commandParameters)
                                                : new SqlCommand(commandText, connection) { CommandType = CommandType.Text })
                {
                    connection.Open();
                    return (TResult)command.ExecuteScalar();
                }
            }
        }
        #endregion

        #region "ExecuteNonQuery" Method Group
        public static int ExecuteNonQueryCommand(string connectionString, string commandText)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                using (var command = new SqlCommand(commandText, connection))
                {
                    command.CommandType = CommandType.Text;
                    connection.Open();
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Opens its own connection and disposes it after the single command.
        /// </summary>
        public static int ExecuteNonQueryCommand(string connectionString, string commandText, IDictionary<string, object> parameters,
            int? commandTimeoutInSeconds = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return ExecuteNonQueryCommand(connection, commandText, parameters, commandTimeoutInSeconds);
            }
        }
        /// <summary>
        /// The caller owns the connection and must open it first. A null timeout keeps the command
        /// default of 30 seconds.
        /// </summary>
        public static int ExecuteNonQueryCommand(SqlConnection connection, string commandText, IDictionary<string, object> parameters, int? commandTimeoutInSeconds)
        {
            using (var command = GenerateSqlCommandForParameterSet(connection, commandText, parameters))
            {
                command.CommandType = CommandType.Text;
                command.CommandTimeout = commandTimeoutInSeconds ?? command.CommandTimeout;

                return command.ExecuteNonQuery();
            }
        }
        #endregion

        /// <summary>
        /// A null dictionary adds nothing.
        /// </summary>
        public static void AddParametersToCommand(SqlCommand command, IDictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                foreach (var keyValuePair in parameters)
                {
                    command.Parameters.AddWithValue(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }
        #endregion

        #region Obverel Database Utility Methods
        /// <summary>
        /// Any exception, including one from a malformed connection string, yields false rather
        /// than propagating.
        /// </summary>
        public static bool IsDatabaseConnectionValid(string connectionString)
        {
            try
            {
                // Apparently - we at times MUST create one of these to get a connection to open!!
                new SqlConnectionStringBuilder(connectionString);

                using (var sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();
                    return sqlConnection.State == ConnectionState.Open;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Provides a simple utility which identifies special delimiters for splitting "GO" commands from SQL statement strings into essentially "batch" blocks.
        /// </summary>
        /// <remarks>
        /// SQL's command parsing engine requires "GO" commands to be placed immediately prior to CREATE (FUNCTION, PROCEDURE, TRIGGER) SQL commands.
        /// </remarks>
        public static IEnumerable<string> GenerateSqlBatches(string sqlCommandText)
        {
            // Any line of only GO splits the text, in any case, even inside a string literal or
            // comment. GO lines are removed and empty pieces dropped. Pieces keep their newlines,
            // so whitespace-only pieces can remain. Null input throws.
            return from batch in Regex.Split(sqlCommandText, _sqlGoDelimiterPattern,
                                             RegexOptions.IgnoreCase | RegexOptions.Multiline)
                   where batch != string.Empty
                   select batch;
        }
        #endregion

        /// <summary>
        /// Provides a simple utility which generates a byte array of a given thumbnail image resized to a given width (while still maintaining an associated aspect ration).
        /// </summary>
        public static byte[] GenerateThumbnailImageOfSpecificWidth(string pathToSourceImage, int resizedImageWidth)
        {
            using (var resizedImageMemoryStream = new MemoryStream())
            using (var originalImage = Image.Load(pathToSourceImage))
            {
                // The aspect ratio is kept and the height truncated: a 300x200 source at width 100
                // gives 200 * (100 / 300) = 66.67, so 66.
                double resizedImageHeight = originalImage.Height * ((double)resizedImageWidth / originalImage.Width);

                // Resize the image to the desired width and height
                originalImage.Mutate(x => x.Resize(resizedImageWidth, (int)resizedImageHeight));

                // Save the thumbnail image to the byte array
                var imageFormat = Image.DetectFormat(pathToSourceImage) ?? PngFormat.Instance;
                // Encoded in the source's detected format, with PNG as the fallback.
                originalImage.Save(resizedImageMemoryStream, imageFormat);

                return resizedImageMemoryStream.ToArray();
            }
        }

        /// <summary>
        /// Provides a method which interrogates a given argument which can be reasonably assumed as a return value from the ObverelWeb.Server.ApplicationParameterFetcher.GetApplicationParameterValue
        /// method (or a return value from the Domain.ObverelDriver.ApplicationParameters.FindByName method) and determines whether the argument represents text value which corresponds
        /// to a "True" literal (or whether that literal should be assumed).
        /// </summary>
        public static bool DoesApplicationParameterValueRepresentAnEnabledState(string applicationParameterValue)
        {
            bool enabled = false;

            // Only "true" in any letter case counts. Null, "1", "yes" or " true" with spaces all
            // give false.
            if (string.Compare(applicationParameterValue, bool.TrueString, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                enabled = true;
            }

            return enabled;
        }

        /// <summary>
        /// A function which formats the trace message to associate a managed thread id with the text.
        /// </summary>
        public static Func<string, string> TraceTextWithThreadIDGenerator = message =>
        {
            // Invariant culture keeps the ID free of culture-specific formatting.
            string threadID = Thread.CurrentThread.ManagedThreadId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // "Saved" on thread 7 becomes "Saved (ManagedThreadID:  7)", with two spaces after the
            // colon.
            string formattedTraceText = $"{message} (ManagedThreadID:  {threadID})";

            return formattedTraceText;
        };
    }
}
