using System.ComponentModel.DataAnnotations.Schema;

namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// An entity that tracks its own <see cref="ObjectState"/>.
    /// </summary>
    public interface IObjectState {
        [NotMapped]
        ObjectState ObjectState { get; set; }
    }
}
