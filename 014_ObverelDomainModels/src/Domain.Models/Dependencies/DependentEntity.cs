/*
 * Describes one entity by its type, id, name and singular and plural labels, all supplied through
 * the constructor.
 */
namespace Obverel.Domain.Models.Dependencies
{
    public class DependentEntity {
        private readonly DependentEntityType _type;
        /// <summary>
        /// The type is exposed only as the enum member's name through ToString, so callers cannot
        /// read or replace the enum value after construction. A value with no named member renders
        /// as its number.
        /// </summary>
        public string Type => _type.ToString();

        public string Id { get; set; }
        public string Name { get; set; }
        public string SingularLabel { get; set; }
        public string PluralLabel { get; set; }
        
        public DependentEntity(DependentEntityType type, string id, string name, string singularLabel, string pluralLabel) {
            _type = type;
            Id = id;
            Name = name;
            SingularLabel = singularLabel;
            PluralLabel = pluralLabel;
        }
    }
}
