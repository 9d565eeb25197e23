/*
 * This empty class is the metadata class Note names in its MetadataType attribute, so it adds no
 * annotations.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using Obverel.API.Data.Models.Models.IssueModels;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;

namespace Obverel.API.Data.Models.Models.NoteModels
{
    public class NoteMetadata
    {
        public NoteMetadata()
        {

        }
    }
}
