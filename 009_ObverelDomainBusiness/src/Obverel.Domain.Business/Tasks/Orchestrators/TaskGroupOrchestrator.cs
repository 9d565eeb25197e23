/*
 * Lists what depends on a task group: it searches UDF list items whose TaskGroup Iid matches the
 * given id. Each match becomes a read-only DependentEntity whose label names the parent UDF and
 * the item. If no item matches, the result is an empty list.
 */
using Obverel.Domain.Business.Tasks.Orchestrators.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models.Dependencies;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Tasks.Orchestrators;

public class TaskGroupOrchestrator : ITaskGroupOrchestrator
{
    private readonly IUdfListItemsRepository _udfListItemsRepository;
    private readonly ILogger<TaskGroupOrchestrator> _logger;

    public TaskGroupOrchestrator(IUdfListItemsRepository udfListItemsRepository,
        ILogger<TaskGroupOrchestrator> logger
    )
    {
        _udfListItemsRepository = udfListItemsRepository;
        _logger = logger;
    }

    public async Task<IEnumerable<DependentEntity>> GetDependencies(int taskGroupIid, IUserIds initiatingUser)
    {
        List<DependentEntity> dependencies = [];

        var filter = new AdvancedUdfListItemRootFilter
        {
            Filter = new UdfListItemFilter
            {
                TaskGroup = new()
                {
                    Iid = taskGroupIid
                }
            }
        };

        var udfListItems = await _udfListItemsRepository.Search(filter);

        // For a parent field named Priority and an item named High, the label is "UDF: Priority >
        // List Item: High", and the item's Iid becomes the entity id.
        dependencies.AddRange(udfListItems.Items.Select(x => new DependentEntity(DependentEntityType.ReadOnly, x.Iid.ToString(), "UDF: " + x.ParentUserDefinedField.Name + " > List Item: " + x.Name, "UDF List Item", "UDF List Items")));

        return dependencies;
    }
}
