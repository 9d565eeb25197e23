/*
 * Maps the Issue entity onto the Issues table for Entity Framework's fluent model builder. The
 * constructor names the table within a schema, declares IssueNbr as a database-generated key, and
 * binds each Issue property to a column of the same name, with its nullability and, for text, a
 * maximum length. The class keeps no state after construction and has effect only once an instance
 * is registered with a model builder. Every setting here must match the real table, or queries and
 * saves can fail against it.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;

namespace Obverel.API.Data.Models.Models.IssueModels
{
    /// <summary>
    /// Fluent API model configuration
    /// </summary>
    internal class IssueConfiguration : EntityTypeConfiguration<Issue>
    {
        /// <summary>
        /// This overload chains to the schema overload with "dbo", so both construction paths
        /// configure the same way. A call with no arguments binds here rather than to the
        /// optional-parameter overload, because C# prefers the candidate that needs no default
        /// filled in.
        /// </summary>
        public IssueConfiguration()
            : this(schema: "dbo")
        {
            
        }

        public IssueConfiguration(string schema = "dbo")
        {
            // The schema is joined to the table name with a dot, so "dbo" yields "dbo.Issues" and
            // "audit" yields "audit.Issues". Entity Framework reads the part before the dot as the
            // schema.
            ToTable(schema + ".Issues");
            
            // IssueNbr is the only key, so Entity Framework tracks, finds and updates Issue rows
            // by this single value.
            HasKey(x => x.IssueNbr);

			// Identity means the database assigns IssueNbr on insert. Entity Framework leaves it
			// out of the INSERT and copies the generated number back into the entity after saving,
			// so any value set before then is ignored.
			Property(x => x.IssueNbr)
                .HasColumnName("IssueNbr")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // The maximum lengths here tell Entity Framework how wide each column is, so keep each
            // one equal to the table's definition whenever either side changes.
            Property(x => x.IssueDescription)
                .HasColumnName("IssueDescription")
                .IsOptional()
                .HasMaxLength(255);
            Property(x => x.IssueSolution)
                .HasColumnName("IssueSolution")
                .IsOptional()
                .HasMaxLength(4000);
            // IsOptional marks columns that may hold NULL. These ID columns are stored as plain
            // values: no navigation property or foreign-key mapping is configured in this class.
            Property(x => x.IssueTypeID)
                .HasColumnName("IssueTypeID")
                .IsOptional();
            Property(x => x.IssueSubTypeID)
                .HasColumnName("IssueSubTypeID")
                .IsOptional();
            Property(x => x.PriorityID)
                .HasColumnName("PriorityID")
                .IsOptional();
            // Status is stored as text of at most 20 characters, not as an ID the way SubStatusID
            // is further down.
            Property(x => x.Status)
                .HasColumnName("Status")
                .IsOptional()
                .HasMaxLength(20);
            Property(x => x.Hours)
                .HasColumnName("Hours")
                .IsOptional();
            Property(x => x.DatabaseID)
                .HasColumnName("DatabaseID")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.CIID)
                .HasColumnName("CIID")
                .IsOptional();
            Property(x => x.InvItemID)
                .HasColumnName("InvItemID")
                .IsOptional();
            Property(x => x.LocationID)
                .HasColumnName("LocationID")
                .IsOptional()
                .HasMaxLength(25);
            Property(x => x.SpecFunc1)
                .HasColumnName("SpecFunc1")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.SpecFunc2)
                .HasColumnName("SpecFunc2")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.SpecFunc3)
                .HasColumnName("SpecFunc3")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.SpecFunc4)
                .HasColumnName("SpecFunc4")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.SpecFunc5)
                .HasColumnName("SpecFunc5")
                .IsOptional()
                .HasMaxLength(50);
            // Each person column (SubmittedBy, EnteredBy, AssignedTo, ClosedBy and the like) holds
            // at most 50 characters, and most are paired with an optional date column configured
            // right after them.
            Property(x => x.SubmittedBy)
                .HasColumnName("SubmittedBy")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.SubmittedDate)
                .HasColumnName("SubmittedDate")
                .IsOptional();
            Property(x => x.EnteredBy)
                .HasColumnName("EnteredBy")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.EnteredDate)
                .HasColumnName("EnteredDate")
                .IsOptional();
            Property(x => x.AssignedTo)
                .HasColumnName("AssignedTo")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.AssignedDate)
                .HasColumnName("AssignedDate")
                .IsOptional();
            Property(x => x.ClosedBy)
                .HasColumnName("ClosedBy")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.ClosedDate)
                .HasColumnName("ClosedDate")
                .IsOptional();
            Property(x => x.ActivityBy)
                .HasColumnName("ActivityBy")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.ActivityDate)
                .HasColumnName("ActivityDate")
                .IsOptional();
            Property(x => x.ReopenedBy)
                .HasColumnName("ReopenedBy")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.ReopenedDate)
                .HasColumnName("ReopenedDate")
                .IsOptional();
            Property(x => x.EscalateDate)
                .HasColumnName("EscalateDate")
                .IsOptional();
            Property(x => x.TargetDate)
                .HasColumnName("TargetDate")
                .IsOptional();
            Property(x => x.RequiredByDate)
                .HasColumnName("RequiredByDate")
                .IsOptional();
            Property(x => x.NextActionByDate)
                .HasColumnName("NextActionByDate")
                .IsOptional();
            Property(x => x.SubStatusID)
                .HasColumnName("SubStatusID")
                .IsOptional();
            Property(x => x.ProjectID)
                .HasColumnName("ProjectID")
                .IsOptional();
            Property(x => x.NextActionBy)
                .HasColumnName("NextActionBy")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.OrganizationID)
                .HasColumnName("OrganizationID")
                .IsOptional();
            Property(x => x.RespParty)
                .HasColumnName("RespParty")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.RespDeptID)
                .HasColumnName("RespDeptID")
                .IsOptional();
            Property(x => x.CauseID)
                .HasColumnName("CauseID")
                .IsOptional();
            Property(x => x.AutoAssignType)
                .HasColumnName("AutoAssignType")
                .IsOptional()
                .HasMaxLength(50);
            Property(x => x.IssueSubType2ID)
                .HasColumnName("IssueSubType2ID")
                .IsOptional();
            Property(x => x.IssueSubType3ID)
                .HasColumnName("IssueSubType3ID")
                .IsOptional();
            Property(x => x.IssueSubType4ID)
                .HasColumnName("IssueSubType4ID")
                .IsOptional();
            Property(x => x.NoEmail)
                .HasColumnName("NoEmail")
                .IsOptional();
            Property(x => x.GlobalViewID)
                .HasColumnName("GlobalViewID")
                .IsOptional();
            // Apart from the key, BypassGlobal, CopyTasks and ExistingAccess are the only
            // properties marked IsRequired. Their columns are NOT NULL, so every saved Issue must
            // carry a value for them.
            Property(x => x.BypassGlobal)
                .HasColumnName("BypassGlobal")
                .IsRequired();
            Property(x => x.IssueMethod)
                .HasColumnName("IssueMethod")
                .IsOptional();
            Property(x => x.CopyTasks)
                .HasColumnName("CopyTasks")
                .IsRequired();
            Property(x => x.ExistingAccess)
                .HasColumnName("ExistingAccess")
                .IsRequired();
            // A new Issue property needs its own Property call here if its column name,
            // nullability or length differs from what Entity Framework's conventions would infer.
            Property(x => x.ClassID)
                .HasColumnName("ClassID")
                .IsOptional();
        }
    }
}
