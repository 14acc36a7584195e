/*
 * SimpleObjectPool makes objects with a factory given the key, resets them on recycle and destroys
 * what exceeds its cap; PoolAsync allots instances of a prefab found by key asynchronously and
 * takes them back.
 */
using SyvoZo;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class PoolTests
    {
        [Fact]
        public void SimplePoolHandsOutTheRecycledObjectAgain()
        {
            EngineHost.Reset();
            // The factory names each object by the key, the reset deactivates it, and one object
            // is made up front.
            var pool = new SimpleObjectPool<GameObject>(key => new GameObject(key), go => go.SetActive(false), 1, "box");

            var first = pool.Allocate();
            Assert.Equal("box", first.name);
            Assert.True(pool.Recycle(first));
            Assert.False(first.activeSelf);
            // The next allocation hands back the recycled object rather than making another.
            Assert.Same(first, pool.Allocate());
        }

        [Fact]
        public void SimplePoolDestroysWhatExceedsItsCap()
        {
            EngineHost.Reset();
            var pool = new SimpleObjectPool<GameObject>(key => new GameObject(key), null, 1, "box");
            var extra = new GameObject("extra");

            Assert.False(pool.Recycle(extra));   // the preheated object already fills the cap of one
            // Unity destroys objects at the end of the frame, so one step is needed before the
            // destroyed object compares equal to null.
            EngineHost.Step();
            Assert.True(extra == null);
            Assert.Equal(1, pool.CurCount);
        }

        [Fact]
        public void AsyncPoolAllotsAnAddressableInstanceAndTakesItBack()
        {
            EngineHost.Reset();
            // Registers a prefab under "Pooled" carrying a Member component for the pool to load.
            EngineHost.Prefab("Pooled").AddComponent<Member>();
            var pool = new PoolAsync<Member>(new PoolAddress<Member> { Key = "Pooled" });

            var allot = pool.Allot();
            // RunUntil steps the engine until the allot task completes and returns whether it did.
            Assert.True(EngineHost.RunUntil(() => allot.IsCompleted));
            var member = allot.Result;
            Assert.Equal("Pooled(Clone)", member.name);
            Assert.True(member.gameObject.activeInHierarchy);

            // Recovery gives the member back, so the next allot returns the same instance.
            member.Recovery();
            var again = pool.Allot();
            Assert.True(EngineHost.RunUntil(() => again.IsCompleted));
            Assert.Same(member, again.Result);
        }
    }
}
