/*
 * A mutable record of one incoming email token: an id, action, mapping name, accepted type,
 * command, removable and active flags, and a modifying user string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Obverel.Domain.Models.Email
{    
    public class IncomingEmailTokens    
    {
        public int Id { get; set; }

        public string Action { get; set; }

        public string MappingName { get; set; }

        public string AcceptType { get; set; }

        public bool IsCommand { get; set; }

        public bool IsRemovable { get; set; }

        public bool Active { get; set; }

        public string ModifiedBy { get; set; }
        
    }
}
