using System.Collections.Generic;
using System.Threading.Tasks;
using SyvoZo;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    /// <summary>The architecture's routing of commands, queries and events, and the panel stack's order.</summary>
    public class ArchitectureTests
    {
        class Sender : IController
        {
            public IArchitecture GetArchitecture() => UIArch.Interface;
        }

        class Counted { public int N; }

        class CountCommand : AbstractCommand
        {
            protected override void OnExecute() => this.SendEvent(new Counted { N = this.GetModel<GoodSpeciModelMgr>() != null ? 1 : 0 });
        }

        class LanguageQuery : AbstractQuery<string>
        {
            protected override Task<string> OnDo() => Task.FromResult(this.GetSystem<MultiLanguageSystem>().GeTextData(20116).Content);
        }

        [Fact]
        public void CommandsQueriesAndEventsGoThroughTheArchitectureUntilUnregistered()
        {
            EngineHost.Reset();
            var sender = new Sender();
            var got = new List<int>();
            var unRegister = sender.RegisterEvent<Counted>(e => got.Add(e.N));

            sender.SendCommand<CountCommand>();                  // the command reaches the registered model
            sender.SendEvent<Counted>();                          // a new, default event
            Assert.Equal(new[] { 1, 0 }, got);
            Assert.Equal("创建成功", sender.SendQuery(new LanguageQuery()).Result);

            unRegister.UnRegister();
            sender.SendEvent(new Counted { N = 5 });
            Assert.Equal(2, got.Count);
        }

        class LoggingPanel : BasePanel
        {
            public static readonly List<string> Log = new List<string>();
            public override void OnEnter() { base.OnEnter(); Log.Add(GetType().Name + ".Enter"); }
            public override void OnExit() { base.OnExit(); Log.Add(GetType().Name + ".Exit"); }
            public override void OnPause() => Log.Add(GetType().Name + ".Pause");
            public override void OnResume() => Log.Add(GetType().Name + ".Resume");
        }
        class PanelA : LoggingPanel { }
        class PanelB : LoggingPanel { }
        class PanelC : LoggingPanel { }

        [Fact]
        public void PanelStackPausesResumesAndPopsInOrder()
        {
            EngineHost.Reset();
            var ui = UIArch.Interface.GetSystem<UISystem>();
            ui.PanelStack.Clear();
            Prefabs.Make<PanelA>("PanelA");
            Prefabs.Make<PanelB>("PanelB");
            Prefabs.Make<PanelC>("PanelC");
            ui.OpenSystem().Wait();
            LoggingPanel.Log.Clear();

            ui.PushPanel<PanelA>().Wait();
            ui.PushPanel<PanelB>().Wait();
            ui.PushPanel<PanelC>().Wait();
            EngineHost.Step();                                     // their Start leaves pushed panels shown
            var a = ui.GetPanel<PanelA>();
            Assert.True(ui.GetPanel<PanelC>().gameObject.activeSelf);
            Assert.Same(ui.UiRoot.transform, a.transform.parent);

            ui.PopTopPanel();
            a.Pop();                                               // pops B above it, then A
            ui.PopTopPanel();                                      // nothing left: no change

            Assert.Equal(new[] { "PanelA.Enter", "PanelA.Pause", "PanelB.Enter", "PanelB.Pause", "PanelC.Enter",
                "PanelC.Exit", "PanelB.Resume", "PanelB.Exit", "PanelA.Resume", "PanelA.Exit" }, LoggingPanel.Log);
            Assert.False(a.gameObject.activeSelf);
            Assert.Empty(ui.PanelStack);
        }
    }
}
