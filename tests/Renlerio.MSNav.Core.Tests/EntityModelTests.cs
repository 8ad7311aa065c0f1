using System;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Xunit;

namespace Renlerio.MSNav.Core.Tests
{
    public class EntityModelTests
    {
        [Fact] // V1: an enum value given to a number field is stored as its number
        public void An_enum_value_converts_to_a_number_property()
        {
            Assert.Equal(2, new MSNavProperty(typeof(int), "Status", DayOfWeek.Tuesday).Value);
        }
    }
}
