/*
 * Stores one user bookmark keyed by a Guid, with an optional order.
 */
using System;

namespace Obverel.Domain.Models.Menus
{
    public class UserBookmark
    {
        public Guid Id { get; set; }

        public string Url { get; set; }

        public string Text { get; set; }

        public int? Order { get; set; }
    }
}
