/*
 * Event arguments that pair a mapping model with its IsDeleted value. The value is copied when the
 * arguments are created, so later changes to the model don't show here.
 */
using System;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    public class OnDeletedChangedEventArgs:EventArgs
    {
        public MappingsModelBase MappingsModelBase { get; private set; }

        public bool IsDeleted { get; private set; }

        public OnDeletedChangedEventArgs(MappingsModelBase model)
        {
            MappingsModelBase = model;
            IsDeleted = model.IsDeleted;
        }
    }
}
