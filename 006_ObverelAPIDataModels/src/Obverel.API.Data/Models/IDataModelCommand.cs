namespace Obverel.DataModels
{
    /// <summary>
    /// Interface for commands (CQRS) for data models.
    /// </summary>
    /// <typeparam name="TDataModel"></typeparam>
    public interface IDataModelCommand<in TDataModel>
    {
        /// <summary>
        /// Method to execute the data model command.
        /// </summary>
        /// <param name="viewModel"></param>
        void ExecuteDataModelCommand(TDataModel viewModel);
    }
}
