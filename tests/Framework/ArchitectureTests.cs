/*
 * Sender implements IController over UIArch.Interface, so the test can send commands, events and
 * queries the same way the game code does. CountCommand raises a Counted event whose N shows
 * whether GoodSpeciModelMgr is registered; LanguageQuery reads a text by ID from
 * MultiLanguageSystem. The first test follows these through registration and unregistration. The
 * second test pops and pushes panels to check the stack's order and that a panel is reused. Both
 * tests start the player first so the architecture and its models exist.
 */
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
            /// <summary>
            /// N is 1 only when GetModel returns a model, so a 1 in the list shows the command
            /// reached the architecture's registered models.
            /// </summary>
            protected override void OnExecute() => this.SendEvent(new Counted { N = this.GetModel<GoodSpeciModelMgr>() != null ? 1 : 0 });
        }

        class LanguageQuery : AbstractQuery<string>
        {
            /// <summary>
            /// Task.FromResult completes at once, so reading .Result in the test does not block.
            /// </summary>
            protected override Task<string> OnDo() => Task.FromResult(this.GetSystem<MultiLanguageSystem>().GeTextData(20116).Content);
        }

        [Fact]
        public void CommandsQueriesAndEventsGoThroughTheArchitectureUntilUnregistered()
        {
            Player.Start();
            var sender = new Sender();
            var got = new List<int>();
            // The returned handle is the only way to stop this listener later.
            var unRegister = sender.RegisterEvent<Counted>(e => got.Add(e.N));

            sender.SendCommand<CountCommand>();                  // the command reaches the registered model
            sender.SendEvent<Counted>();                          // a new, default event
            // The first event comes from the command and the second is a default Counted with N 0.
            Assert.Equal(new[] { 1, 0 }, got);
            Assert.Equal("创建成功", sender.SendQuery(new LanguageQuery()).Result);

            unRegister.UnRegister();
            sender.SendEvent(new Counted { N = 5 });
            // After UnRegister the event with N 5 is not recorded, so the count stays at 2.
            Assert.Equal(2, got.Count);
        }

        [Fact]
        public void APoppedPanelHidesAndTheSamePanelComesBackAtTheNextPush()
        {
            Player.BehindLogin();
            var manager = Player.Top;
            var login = Player.UI.PanelStack[0];
            Assert.True(login.gameObject.activeSelf && manager.gameObject.activeSelf);

            manager.Pop();
            Assert.Same(login, Player.Top);
            Assert.False(manager.gameObject.activeSelf);
            // Sending the login command again pushes the manager panel back on top.
            UIArch.Interface.SendCommand(new LoginucceedCommand());
            Assert.Same(manager, Player.Top);                        // kept under its name, not made again
            Assert.True(manager.gameObject.activeSelf);

            login.Pop();                                             // pops the manager above it, then the login panel
            Player.UI.PopTopPanel();                                 // nothing left: no change
            Assert.Empty(Player.UI.PanelStack);
            Assert.False(login.gameObject.activeSelf || manager.gameObject.activeSelf);
        }
    }
}
