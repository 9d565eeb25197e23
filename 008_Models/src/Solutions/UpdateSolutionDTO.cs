/*
 * Inherits all fields from the create model. The schema marks Name and Description as required.
 */
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;

namespace Obverel.ApiV2.Site.Models.DTO.Solutions
{

    [SwaggerSchema("__Update_Model", Required = ["Name", "Description"])]
    public class UpdateSolutionDTO: CreateSolutionDTO
    {

    }
}
