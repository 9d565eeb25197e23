namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// The state of a self-tracking entity, mapped to and from Entity Framework's EntityState by <see cref="Models.StateHelper"/>.
    /// </summary>
    public enum ObjectState {
        Unchanged,
        Added,
        Modified,
        Deleted
    }
}
