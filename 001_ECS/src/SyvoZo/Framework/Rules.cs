/*
 * These capability rules are interfaces that a part declares to gain matching extension methods.
 * Each extension fetches the part's architecture and forwards the call there. A part that lacks a
 * rule cannot make that call on itself. For example, a query has no ICanSendEvent, so it cannot
 * send events.
 */
using System;
using System.Threading.Tasks;

namespace SyvoZo
{
    /// <summary>
    /// This is the root of every capability rule, and GetArchitecture is the only thing the
    /// extensions need.
    /// </summary>
    public interface IBelongToArchitecture
    {
        IArchitecture GetArchitecture();
    }

    /// <summary>
    /// Kept apart from the root, so controllers can supply their architecture themselves in
    /// GetArchitecture and never have one set on them.
    /// </summary>
    public interface ICanSetArchitecture
    {
        void SetArchitecture(IArchitecture architecture);
    }

    /// <summary>
    /// The rules from here on have no members; they only decide which extensions apply to a part.
    /// </summary>
    public interface ICanGetModel : IBelongToArchitecture { }

    public interface ICanGetSystem : IBelongToArchitecture { }

    public interface ICanGetUtility : IBelongToArchitecture { }

    public interface ICanSendCommand : IBelongToArchitecture { }

    public interface ICanSendEvent : IBelongToArchitecture { }

    public interface ICanSendQuery : IBelongToArchitecture { }

    public interface ICanRegisterEvent : IBelongToArchitecture { }

    /// <summary>
    /// What a part may ask of its architecture, as extension methods on the rule it follows.
    /// </summary>
    public static class CanGetModelExtension
    {
        /// <summary>
        /// Returns null when nothing was registered under exactly T, because the container lookup
        /// works that way.
        /// </summary>
        public static T GetModel<T>(this ICanGetModel self) where T : class, IModel => self.GetArchitecture().GetModel<T>();
    }

    public static class CanGetSystemExtension
    {
        public static T GetSystem<T>(this ICanGetSystem self) where T : class, ISystem => self.GetArchitecture().GetSystem<T>();
    }

    public static class CanGetUtilityExtension
    {
        public static T GetUtility<T>(this ICanGetUtility self) where T : class, IUtility => self.GetArchitecture().GetUtility<T>();
    }

    public static class CanSendCommandExtension
    {
        /// <summary>
        /// Builds the command with new() and then sends it the same way as the overload below.
        /// </summary>
        public static void SendCommand<T>(this ICanSendCommand self) where T : ICommand, new() => self.GetArchitecture().SendCommand<T>();

        public static void SendCommand<T>(this ICanSendCommand self, T command) where T : ICommand => self.GetArchitecture().SendCommand(command);
    }

    public static class CanSendEventExtension
    {
        public static void SendEvent<T>(this ICanSendEvent self) where T : new() => self.GetArchitecture().SendEvent<T>();

        public static void SendEvent<T>(this ICanSendEvent self, T e) => self.GetArchitecture().SendEvent(e);
    }

    public static class CanSendQueryExtension
    {
        /// <summary>
        /// Returns the query's task, and the caller awaits it or reads its result.
        /// </summary>
        public static Task<TResult> SendQuery<TResult>(this ICanSendQuery self, IQuery<TResult> query) => self.GetArchitecture().SendQuery(query);
    }

    public static class CanRegisterEventExtension
    {
        /// <summary>
        /// Keep the returned handle, so the listener can be removed later without keeping the
        /// delegate.
        /// </summary>
        public static IUnRegister RegisterEvent<T>(this ICanRegisterEvent self, Action<T> onEvent) => self.GetArchitecture().RegisterEvent(onEvent);

        public static void UnRegisterEvent<T>(this ICanRegisterEvent self, Action<T> onEvent) => self.GetArchitecture().UnRegisterEvent(onEvent);
    }
}
