/*
 * Name, comment and display order shared by service level inputs and views.
 */
using System;

namespace Obverel.Domain.Models.SLA.ServiceLevels;

public class ServiceLevelBase
{
    public string Name { get; set; }
    public string Comment { get; set; }
    public Nullable<double> DisplayOrder { get; set; }
}
