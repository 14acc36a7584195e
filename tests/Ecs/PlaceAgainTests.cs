using System.Collections.Generic;
using ECS;
using UnityEngine;
using UnityEngine.UI;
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
            var thrown = new List<string>();
            Application.LogCallback onLog = (text, _, type) => { if (type == LogType.Exception) thrown.Add(text); };
            Application.logMessageReceived += onLog;
            void Delete() => Player.Find<Toggle>("ToolBar/ShanChu").isOn = true;

            var stacker = Place("35", new Vector3(0, 0, 5));
            var fresh = Trans(stacker).Size.Value;
            Click(stacker.ModelTrans.position);
            Player.Type("RightWindow/DevInfoView/PropertyView-StackerShelf/CargoLayer", "6");   // its pillars and beams copied up
            Assert.NotEqual(fresh, Trans(stacker).Size.Value);
            Delete();
            var again = Place("35", new Vector3(0, 0, 5));
            Assert.Equal(fresh, Trans(again).Size.Value);                      // the deleted one's parts, back to a new rack's
            Delete();

            var multi = Place("68", new Vector3(0, 0, 6));                      // its tracks copied as it is built
            var tracks = multi.ModelTrans.Find("主轨道").childCount;
            Delete();
            again = Place("68", new Vector3(0, 0, 6));
            Assert.Equal(tracks, again.ModelTrans.Find("主轨道").childCount);
            Application.logMessageReceived -= onLog;
            Assert.Empty(thrown);
        }
    }
}
