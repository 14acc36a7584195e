/*
 * Each subclass is its own application singleton. It owns an IOC container and an event system,
 * and it gives itself to every command and query before running them. Models and systems
 * registered during the subclass's Init wait in lists until Init returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyvoZo
{
    /// <summary>
    /// Created on the first use of Interface: Init registers the parts, then the models and after
    /// them the systems registered there are initialised. A part registered later is initialised at
    /// once.
    /// </summary>
    public abstract class Architecture<T> : IArchitecture where T : Architecture<T>, new()
    {
        /// <summary>
        /// This field is static per closed generic type, so each Architecture subclass keeps its
        /// own instance.
        /// </summary>
        private static T mArchitecture;
        /// <summary>
        /// Stays false during the first setup pass, and the Register methods read it to choose
        /// between queuing a part and initialising it at once.
        /// </summary>
        private bool mInited;
        private readonly List<IModel> mModels = new List<IModel>();
        private readonly List<ISystem> mSystems = new List<ISystem>();
        private readonly IOCContainer mContainer = new IOCContainer();
        private readonly TypeEventSystem mTypeEventSystem = new TypeEventSystem();

        public static IArchitecture Interface
        {
            get
            {
                if (mArchitecture == null)
                {
                    mArchitecture = new T();
                    mArchitecture.Init();
                    // The lists only queue parts for this first pass. The container still holds
                    // the parts, so clearing the lists loses nothing.
                    mArchitecture.mModels.ForEach(model => model.Init());
                    mArchitecture.mModels.Clear();
                    // Systems initialise after every queued model, so a system's OnInit can rely
                    // on models that are already initialised.
                    mArchitecture.mSystems.ForEach(system => system.Init());
                    mArchitecture.mSystems.Clear();
                    // Set only after both queues have run. From here on, any later registration
                    // initialises its part at once.
                    mArchitecture.mInited = true;
                }
                return mArchitecture;
            }
        }

        protected abstract void Init();

        public void RegisterSystem<TSystem>(TSystem system) where TSystem : ISystem
        {
            system.SetArchitecture(this);
            // The key is the static type TSystem, so GetSystem must ask for that same type. Asking
            // for a base type or an interface returns null.
            mContainer.Register(system);
            if (mInited) system.Init(); else mSystems.Add(system);
        }

        public void RegisterModel<TModel>(TModel model) where TModel : IModel
        {
            model.SetArchitecture(this);
            mContainer.Register(model);
            if (mInited) model.Init(); else mModels.Add(model);
        }

        /// <summary>
        /// Utilities are only stored. They get no architecture and no initialisation.
        /// </summary>
        public void RegisterUtility<TUtility>(TUtility utility) where TUtility : IUtility => mContainer.Register(utility);

        public TSystem GetSystem<TSystem>() where TSystem : class, ISystem => mContainer.Get<TSystem>();

        public TModel GetModel<TModel>() where TModel : class, IModel => mContainer.Get<TModel>();

        public TUtility GetUtility<TUtility>() where TUtility : class, IUtility => mContainer.Get<TUtility>();

        public void SendCommand<TCommand>() where TCommand : ICommand, new() => SendCommand(new TCommand());

        public void SendCommand<TCommand>(TCommand command) where TCommand : ICommand
        {
            // The command gets this architecture first, so its OnExecute can reach models, systems
            // and events.
            command.SetArchitecture(this);
            command.Execute();
        }

        public Task<TResult> SendQuery<TResult>(IQuery<TResult> query)
        {
            query.SetArchitecture(this);
            // Hands back the query's own task without waiting on it.
            return query.Do();
        }

        /// <summary>
        /// Each send builds a fresh TEvent.
        /// </summary>
        public void SendEvent<TEvent>() where TEvent : new() => mTypeEventSystem.Send(new TEvent());

        public void SendEvent<TEvent>(TEvent e) => mTypeEventSystem.Send(e);

        public IUnRegister RegisterEvent<TEvent>(Action<TEvent> onEvent) => mTypeEventSystem.Register(onEvent);

        public void UnRegisterEvent<TEvent>(Action<TEvent> onEvent) => mTypeEventSystem.UnRegister(onEvent);
    }
}
