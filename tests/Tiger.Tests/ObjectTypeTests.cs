using System.Drawing;
using System.IO;
using System.Resources;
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
                var resources = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_TigerObject", host.Tiger.GetType().Assembly);
                Assert.Equal(resources.GetString("caption"), host.Tiger.Caption);
                Assert.Equal(resources.GetString("description"), host.Tiger.Description);
                Assert.Equal(resources.GetString("group"), host.Tiger.Group);
                Assert.NotEmpty(host.Tiger.Description);
                Assert.Equal(new[] { DataStructureObjectType.IED61850SUBNETWORK }, host.Tiger.GetAcceptedParentsByType(DataStructureType.STATION));
                Assert.Equal(new[] { DataStructureObjectType.BAY, DataStructureObjectType.IEDGROUP }, host.Tiger.GetAcceptedParentsByType(DataStructureType.SUBSTATION));
                Assert.Equal(new Size(16, 16), host.Tiger.Icon.Size);
                Assert.True(File.Exists(Path.Combine(TestHost.ConnPackRoot, "Tiger.ico")));
            }
        }
    }
}
