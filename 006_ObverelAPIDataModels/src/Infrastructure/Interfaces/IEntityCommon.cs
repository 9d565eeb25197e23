namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// An entity or DTO that exposes its integer primary key under the common name <see cref="ID"/>.
    /// </summary>
    public interface IEntityCommon {
        int ID { get; set; }
    }
}
