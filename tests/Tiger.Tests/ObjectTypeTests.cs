/*
 * Loads the Tiger object type through a TestHost and checks the identity it reports: name,
 * caption, description, group, the parent types it accepts in the station and substation
 * structures, and a 16 by 16 icon.
 */
using System.Drawing;
using DRAVEVIO.PCM.Data.EnumTypes;
using Xunit;

namespace Tiger.Tests
{
    public class ObjectTypeTests
    {
        [Fact]
        public void LoadedFromTheStagedLayoutItAnswersItsIdentity()
        {
            using (var host = new TestHost())
            {
                Assert.Equal("REU615", host.Tiger.Name);
                Assert.Equal("REU615", host.Tiger.Caption);
                Assert.Equal("REU615 voltage protection and control IED", host.Tiger.Description);
                Assert.Equal("615 series", host.Tiger.Group);
                Assert.Equal(new[] { DataStructureObjectType.IED61850SUBNETWORK }, host.Tiger.GetAcceptedParentsByType(DataStructureType.STATION));
                Assert.Equal(new[] { DataStructureObjectType.BAY, DataStructureObjectType.IEDGROUP }, host.Tiger.GetAcceptedParentsByType(DataStructureType.SUBSTATION));
                Assert.Equal(new Size(16, 16), host.Tiger.Icon.Size);
            }
        }
    }
}
