// Stand-in for StrangeIoC's context, command binding and views. The game's context binds its
// models, services and signals, and pairs signals with commands; views register with it when
// they wake (or start) and get their [Inject] properties.
using System;
using System.Linq;
using strange.extensions.injector.impl;
using UnityEngine;

namespace strange.extensions.command.api
{
    public interface ICommand { void Execute(); }
}

namespace strange.extensions.command.impl
{
    public class Command : api.ICommand
    {
        internal bool retain { get; private set; }

        public virtual void Execute() { }

        public void Retain() { retain = true; }

        public void Release() { retain = false; }
    }

    public class CommandBinder
    {
        readonly InjectionBinder m_Injector;

        public CommandBinder(InjectionBinder injector) { m_Injector = injector; }

        /// <summary>Each dispatch of the signal makes a new command, injects it (the payload by
        /// type) and executes it.</summary>
        public void Bind<TSignal, TCommand>() where TSignal : signal.impl.BaseSignal where TCommand : Command, new()
        {
            m_Injector.GetInstance<TSignal>().dispatched += payload =>
            {
                var command = new TCommand();
                m_Injector.Inject(command, payload);
                command.Execute();
            };
        }
    }
}

namespace strange.extensions.context.impl
{
    public class Context
    {
        /// <summary>The running context, that views register with.</summary>
        public static Context firstContext;

        public readonly InjectionBinder injectionBinder = new InjectionBinder();
        public readonly command.impl.CommandBinder commandBinder;
        internal readonly GameObject contextView;

        public Context(MonoBehaviour view)
        {
            contextView = view.gameObject;
            commandBinder = new command.impl.CommandBinder(injectionBinder);
            firstContext = this;
        }
    }

    public class ContextView : MonoBehaviour
    {
        public Context context;

        protected virtual void OnDestroy()
        {
            if (Context.firstContext == context) Context.firstContext = null;
        }
    }
}

namespace strange.extensions.mediation.api
{
    public interface IView { bool registeredWithContext { get; } }
}

namespace strange.extensions.mediation.impl
{
    public class View : MonoBehaviour, api.IView
    {
        public bool registeredWithContext { get; private set; }

        protected virtual void Awake() { Register(); }

        protected virtual void Start() { Register(); }

        protected virtual void OnDestroy()
        {
            if (registeredWithContext) Removed();
        }

        void Register()
        {
            var context = strange.extensions.context.impl.Context.firstContext;
            if (registeredWithContext || context == null) return;
            registeredWithContext = true;
            context.injectionBinder.Inject(this);
            Registered();
        }

        internal virtual void Registered() { }

        internal virtual void Removed() { }
    }
}
