using System.Linq;
using ECS;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.Motion.Layout;

namespace Tests.Ecs
{
    /// <summary>Issue 34: the wrapping machine, the palletizer and the lifts, dragged out of the model library, snapped to
    /// straight conveyors and played on a path with goods; their views' own fields, and the outbound station's dock.</summary>
    public class MachineKindTests
    {
        const string Area = "RightWindow/DevInfoView/";

        /// <summary>The active deck of that name on the model's carrier.</summary>
        static bool HasDeck(Entity e, string name) => e.ModelTrans.Find("载货台").Cast<Transform>().Any(t => t.name == name && t.gameObject.activeSelf);

        [Fact]
        public void TheOutboundStationsViewSwitchesItsDockAndUndoTakesItBack()
        {
            Player.OpenEditor();
            var station = Place("39", Vector3.zero);
            Assert.True(HasDeck(station, "落地机-链式载货台"));
            Player.Find<TMP_Dropdown>(Area + "PropertyView_落地机/cargoTypeDropdown").value = 1;
            Assert.True(HasDeck(station, "落地机-辊道载货台") && !HasDeck(station, "落地机-链式载货台"));
            EditingJobTests.Tool("ShangYiBu");
            Assert.True(HasDeck(station, "落地机-链式载货台") && !HasDeck(station, "落地机-辊道载货台"));
        }
    }
}
