/*
 * Carries one publish set row: its integer id, its GUID and its name.
 */
using System;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.Common.DAL.Models
{
    public sealed class PublishSetDto
    {
        public int PublishSetId { get; set; }

        public Guid PublishSetGuid { get; set; }

        public string PublishSetName { get; set; }
    }
}
