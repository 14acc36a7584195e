/*
 * Architecture<T> implements this contract, and parts reach it through GetArchitecture. Lookups
 * return whatever was registered under exactly the requested type. Commands and queries run with
 * this architecture set on them.
 */
using System;
using System.Threading.Tasks;

namespace SyvoZo
{
    /// <summary>
    /// One application's container of models, systems and utilities, with its command, query and
    /// event routing.
    /// </summary>
    public interface IArchitecture
    {
        void RegisterSystem<T>(T system) where T : ISystem;
        void RegisterModel<T>(T model) where T : IModel;
        void RegisterUtility<T>(T utility) where T : IUtility;
        T GetSystem<T>() where T : class, ISystem;
        T GetModel<T>() where T : class, IModel;
        T GetUtility<T>() where T : class, IUtility;
        void SendCommand<T>() where T : ICommand, new();
        void SendCommand<T>(T command) where T : ICommand;
        Task<TResult> SendQuery<TResult>(IQuery<TResult> query);
        void SendEvent<T>() where T : new();
        void SendEvent<T>(T e);
        /// <summary>
        /// The returned handle removes the same listener that UnRegisterEvent would.
        /// </summary>
        IUnRegister RegisterEvent<T>(Action<T> onEvent);
        void UnRegisterEvent<T>(Action<T> onEvent);
    }
}
