using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Utilities;
using ObveRel.Common.Interfaces;
using Newtonsoft.Json;

namespace ObveRel.Common
{
    #region # using statements #



    #endregion

    /// <summary>
    /// Class holds a key value pair that is intended to be extra (e.g. extension) data for a model.<br />
    /// NOTE: The Value is an object, not a string, so it CAN support any kind of data by using different serialization methods based on the data's type.
    /// </summary>
    [DataContract(Namespace = "")]
    [JsonObject]
    [KnownType(typeof(ReadUserDefinedListValueDTO))]
    public class CustomKeyValuePairDataElement
    {
        #region Instance Properties 

        /// <summary>
        /// Property holding the Key for this name-value pair
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "Key", IsNullable = true)]
        [JsonProperty(PropertyName = "Key")]
        public string Key { get; set; }

        /// <summary>
        /// Property holding the Value for this name-value pair
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "Value", Type = typeof(string), IsNullable = true)]
        [JsonProperty(PropertyName = "Value")]
        [JsonConverter(typeof(CustomKeyValuePairDataElementJSONConverter))]
        // NOTE: We can't enforce that this value is castable/serializable to a known type due to the way the WCF client code generation takes place.
        // Thus, the nullable object type is being utilized for this property.
        public object Value { get; set; }

        #endregion

        #region Instance Constructors 

        /// <summary>
        /// Empty Constructor for a new instance of a CustomKeyValuePairDataElement, to help support serialization.
        /// </summary>
        public CustomKeyValuePairDataElement() { /* do nothing */ }

        /// <summary>
        /// Constructor for a new instance of a CustomKeyValuePairDataElement that may be initialized with the specified key and value.
        /// </summary>
        /// <param name="key">The key to be associated with the specified value for the key-value pair being constructed.</param>
        /// <param name="value">The data to be associated with the specified key for the key-value pair being constructed.</param>
        public CustomKeyValuePairDataElement(string key, object value)
        {
            this.Key = key;
            this.Value = value;
        }

        #endregion
    }

    /// <summary>
    /// JSON Converter class for <see cref="CustomKeyValuePairDataElement" /> instances.
    /// </summary>
    public class CustomKeyValuePairDataElementJSONConverter : JsonConverter
    {
        /// <summary>
        /// Attribute name in XML nodes holding the data type for the extension data.
        /// </summary>
        private const string _attributeNameForDataType = "Type";

        /// <summary>
        /// Returns whether this <see cref="T:Newtonsoft.Json.JsonConverter" /> can convert the specified value type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// true if this instance can convert the specified object type; otherwise, false.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="T:Newtonsoft.Json.JsonReader" /> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>
        /// The object value.
        /// </returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize(reader);
        }

        /// <summary>
        /// Writes the JSON of the representation of the specified value.
        /// </summary>
        /// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter" /> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            bool customSerializationCompleted = false;

            IEnumerable<XmlNode> xmlNodes = value as IEnumerable<XmlNode>;
            if (xmlNodes != null)
            {
                XmlNode textNode = xmlNodes.SingleOrDefault(x => (x.NodeType == XmlNodeType.Text) && (x.Value != null));
                if (textNode != null)
                {
                    string dataElementType = null;

                    XmlNode parentNode = textNode.ParentNode;
                    if ((parentNode != null) && (parentNode.Attributes != null) && (parentNode.Attributes[_attributeNameForDataType] != null))
                    {
                        dataElementType = parentNode.Attributes[_attributeNameForDataType].Value;
                    }

                    if (dataElementType == Globals.FullTypeNameForSystemBoolean)
                    {
                        writer.WriteValue(Utilities.TryParse<Boolean>(textNode.Value, Boolean.TryParse));
                        customSerializationCompleted = true;
                    }
                    else if (dataElementType == Globals.FullTypeNameForSystemByte)
                    {
                        writer.WriteValue(Utilities.TryParse<Byte>(textNode.Value, Byte.TryParse));
                        customSerializationCompleted = true;

                    }
                    else if (dataElementType == Globals.FullTypeNameForSystemInt16)
                    {
                        writer.WriteValue(Utilities.TryParse<Int16>(textNode.Value, Int16.TryParse));
                        customSerializationCompleted = true;

                    }
                    else if (dataElementType == Globals.FullTypeNameForSystemInt32)
                    {
                        writer.WriteValue(Utilities.TryParse<Int32>(textNode.Value, Int32.TryParse));
                        customSerializationCompleted = true;

                    }
                    else if (dataElementType == Globals.FullTypeNameForSystemInt64)
                    {
                        writer.WriteValue(Utilities.TryParse<Int64>(textNode.Value, Int64.TryParse));
                        customSerializationCompleted = true;

                    }
                    else if (dataElementType == Globals.FullTypeNameForSystemSingle)
                    {
                        writer.WriteValue(Utilities.TryParse<Single>(textNode.Value, Single.TryParse));
                        customSerializationCompleted = true;

                    }
                    else if (dataElementType == Globals.FullTypeNameForSystemDouble)
                    {
                        writer.WriteValue(Utilities.TryParse<Double>(textNode.Value, Double.TryParse));
                        customSerializationCompleted = true;

                    }
                    else if (dataElementType == Globals.FullTypeNameForSystemDecimal)
                    {
                        writer.WriteValue(Utilities.TryParse<Decimal>(textNode.Value, Decimal.TryParse));
                        customSerializationCompleted = true;

                    }
                    else if (dataElementType == Globals.FullTypeNameForSystemDateTime)
                    {
                        writer.WriteValue(Utilities.TryParse<DateTime>(textNode.Value, DateTime.TryParse));
                        customSerializationCompleted = true;

                    }
                    else if (dataElementType == Globals.FullTypeNameForSystemGuid)
                    {
                        writer.WriteValue(Utilities.TryParse<Guid>(textNode.Value, Guid.TryParse));
                        customSerializationCompleted = true;

                    }
                    else
                    {
                        // We have a textNode, but we don't a matching type we know about...
                        // Just serialize the value as a string, since XML is text-based...
                        writer.WriteValue(textNode.Value);
                        customSerializationCompleted = true;

                    }
                }
            }

            if (!customSerializationCompleted)
            {
                // We don't have the ability to custom serialize the value, so we'll allow the serializer to do it's thing...
                serializer.Serialize(writer, value);
            }
        }

    }

}
