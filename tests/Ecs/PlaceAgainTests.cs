using UnityEngine;
using Xunit;
using static Tests.Motion.Layout;

namespace Tests.Ecs
{
    /// <summary>Job 3: a rack deleted in the editor goes back to the pool, and the next one dragged out of the library
    /// is made from it, as a new one.</summary>
    public class PlaceAgainTests
    {
        [Fact]
        public void ARackDeletedAfterItsPartsWereCopiedIsDraggedOutAgainAsANewOne()
        {
            Player.OpenEditor();
            NothingThrown(() =>
            {
                var stacker = Place("35", new Vector3(0, 0, 5));
                var fresh = Trans(stacker).Size.Value;
                Click(stacker.ModelTrans.position);
                Player.Type("RightWindow/DevInfoView/PropertyView-StackerShelf/CargoLayer", "6");   // its pillars and beams copied up
                Assert.NotEqual(fresh, Trans(stacker).Size.Value);
                EditingJobTests.Tool("ShanChu");
                var again = Place("35", new Vector3(0, 0, 5));
                Assert.Equal(fresh, Trans(again).Size.Value);                  // the deleted one's parts, back to a new rack's
                EditingJobTests.Tool("ShanChu");

                var multi = Place("68", new Vector3(0, 0, 6));                  // its tracks copied as it is built
                var tracks = multi.ModelTrans.Find("主轨道").childCount;
                EditingJobTests.Tool("ShanChu");
                again = Place("68", new Vector3(0, 0, 6));
                Assert.Equal(tracks, again.ModelTrans.Find("主轨道").childCount);
            });
        }
    }
}
