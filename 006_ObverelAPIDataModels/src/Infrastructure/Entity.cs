using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.API.Data.Models.Infrastructure {
    /// <summary>
    /// Base class of every Entity Framework entity of the API: carries the self-tracking <see cref="ObjectState"/>
    /// that the repository and <see cref="Models.DataContext"/> synchronize to the change tracker.
    /// </summary>
    public abstract class Entity : IObjectState {
        [NotMapped]
        [IgnoreDataMember]
        [XmlIgnore]
        public ObjectState ObjectState { get; set; }
    }
}
