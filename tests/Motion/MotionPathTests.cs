using ECS;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.Motion.MotionPage;

namespace Tests.Motion
{
    /// <summary>Job 1: the rules a path is filled by: which devices wait to be clicked, what a cancelled edit and a click on
    /// the end do, and what a path needs to play.</summary>
    public class MotionPathTests
    {
        static int Layer(Entity e) => e.ModelTrans.gameObject.layer;

        static void Edit(string view = Conveyor) => Player.Press(view + "editorBtn");

        static void Save(string view = Conveyor) => Player.Press(view + "editorBtnParent/SaveBtn");

        [Fact]
        public void AConveyorPathTakesOnlyLinkedDevicesAndAShortPathDoesNotPlay()
        {
            Player.OpenEditor();
            var a = Place(8, 0, 0);
            var b = Place(8, 0, 2);
            var c = Place(8, 5, 0);
            var d = Place(8, 0, 4);
            var logs = new System.Collections.Generic.List<string>();
            Application.LogCallback onLog = (text, _, _) => logs.Add(text);
            Application.logMessageReceived += onLog;
            Open();
            var path = Add("P1");
            Click(a);
            Assert.Equal(new[] { a.ID }, path._PathEntityIDs);
            // only the device linked to the path's end waits to be clicked
            Assert.Equal(LayerMask.NameToLayer("Outline"), Layer(a));
            Assert.Equal(LayerMask.NameToLayer("Warn"), Layer(b));
            Assert.Equal(LayerMask.NameToLayer("Model"), Layer(c));
            Click(c);
            Assert.Equal(new[] { a.ID }, path._PathEntityIDs);

            // a path of one device is too short to play, and says so
            Player.Find<Transform>(Conveyor + "chosePalletTypeView").GetComponentsInChildren<PalletCellChild>()[0].GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            Save();
            Player.Press(Row + "playBtn");
            Assert.False(path._Playing.Value);
            Assert.Contains("[Info_Console] " + UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20012).Content, logs);
            Application.logMessageReceived -= onLog;

            Edit();
            Click(b);
            Save();
            Assert.Equal(new[] { a.ID, b.ID }, path._PathEntityIDs);
            Assert.Equal(LayerMask.NameToLayer("Model"), Layer(c));

            // cancelling an edit drops what was clicked in it; clicking the end steps back
            Edit();
            Assert.Equal(LayerMask.NameToLayer("Warn"), Layer(d));
            Click(d);
            Assert.Equal(new[] { a.ID, b.ID, d.ID }, path._PathEntityIDs);
            Player.Press(Conveyor + "editorBtnParent/CancelBtn");
            Assert.Equal(new[] { a.ID, b.ID }, path._PathEntityIDs);
            Edit();
            Click(b);
            Save();
            Assert.Equal(new[] { a.ID }, path._PathEntityIDs);
        }

        [Fact]
        public void AnAgvPathGoesFromAPickUpStationByANearAgvToAStop()
        {
            Player.OpenEditor();
            var pickUp = Place(20, 0, 0);
            var agv = Place(15, 3, 0);
            var stop = Place(18, 6, 0);
            var farAgv = Place(15, 8, 60);
            Open();
            var path = Add("A1", 1);
            Assert.True(Player.Find<Transform>(Agv).gameObject.activeSelf);
            Click(pickUp);
            Assert.Equal(new[] { pickUp.ID }, path._PathEntityIDs);
            Assert.Equal(LayerMask.NameToLayer("Warn"), Layer(agv));      // AGVs within 50 m wait to be chosen
            Assert.Equal(LayerMask.NameToLayer("Model"), Layer(farAgv));
            Click(agv);
            Assert.Equal(LayerMask.NameToLayer("Warn"), Layer(stop));
            Save(Agv);
            Player.Press(Row + "playBtn");
            Assert.False(path._Playing.Value);                             // an AGV path needs three devices
            Edit(Agv);
            Click(stop);
            Save(Agv);
            Assert.Equal(new[] { pickUp.ID, agv.ID, stop.ID }, path._PathEntityIDs);
            Assert.Equal((pickUp.modelName.Value, agv.modelName.Value, stop.modelName.Value),
                (Player.Find<TextMeshProUGUI>(Agv + "curentGoodsPos").text, Player.Find<TextMeshProUGUI>(Agv + "AGV").text, Player.Find<TextMeshProUGUI>(Agv + "putGoodsPos").text));
        }
    }
}
