using System.Linq;
using System.Windows.Forms;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using Xunit;
using static torneTec.SystemDesk.Entities.Topology.Tests.Navigator;

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    /// <summary>
    /// The jobs of the topology node (T1 to T7).
    /// </summary>
    public class TopologyJobTests
    {
        [Fact]
        public void T1_ShowsFoldersFollowingAddsRemovesAndReorders()
        {
            Model model = new Model();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);

            Assert.Equal(new[] { "Clusters", "ECU Instances" }, Texts(node));
            EntityTreeNodeBase ecus = Child(node, "ECU Instances");
            Assert.Equal(new[] { model.Ecu1.Name, model.Ecu2.Name }, Texts(ecus));

            EcuInstanceValue third = model.Topology.AddNewEcu();
            model.Topology.Ecus.Remove(model.Ecu1);
            model.Topology.Ecus.Move(1, 0);
            Assert.Equal(new[] { third.Name, model.Ecu2.Name }, Texts(ecus));
            Assert.Equal(new[] { model.Cluster.Name }, Texts(Child(node, "Clusters")));
        }
    }
}
