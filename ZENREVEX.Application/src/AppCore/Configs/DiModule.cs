/*
 * Builds the application's dependency container at startup. Register first runs
 * DiAppConfig.Register, then maps service interfaces to implementation types, then calls
 * RegisterInstances to add ready-made objects and self-registered types. The state store is wired
 * here: an AppStore over AppReducer gets AppCommandMiddleWare subscribed, and its Dispatcher and
 * the store itself are registered for other code to resolve. Later registrations fetch earlier
 * ones through Di.Get, so the order of these calls matters.
 */
using BrisaVo.App.Logs;
using BrisaVo.App.Sessions;
using BrisaVo.App.Tools;
using BrisaVo.App.Tools.Logs;
using ZENREVEX.Application.AppCore.Formula;
using ZENREVEX.Application.AppCore.Sessions;
using ZENREVEX.Application.AppCore.SessionPlayers;
using ZENREVEX.Application.AppCore.Tools;
using ZENREVEX.Application.Comm;
using ZENREVEX.Application.Comm.Tools;
using ZENREVEX.Application.Controls.MessageDialog;
using ZENREVEX.Application.Domain;
using ZENREVEX.Application.Domain.Events;
using ZENREVEX.Application.Navigators;
using ZENREVEX.Application.State;
using ZENREVEX.Application.Views;
using ZENREVEX.Application.Views.Main;

namespace ZENREVEX.Application.AppCore.Configs
{
    public class DiModule
    {
        public static void Register()
        {
            DiAppConfig.Register();

            Di.Set<IMessageDialog, MessageDialog>();
            Di.Set<IViewNavigator, ViewNavigator>();
            Di.Set<IDomainEventDispatcher, DomainEventDispatcher>();
            Di.Set<IHttpTool, HttpTool>();
            Di.Set<IFormulaPack, FormulaPack>();
            Di.Set<ISessionRecorder, SessionRecorder>();
            Di.Set<IErrorDialog, ErrorDialog>();
            Di.Set<ISessionPlayer, SessionPlayer>();
            Di.Set<IFixSessionTransmitter, FixSessionTransmitter>();

            // Runs after the mappings above because it resolves IViewNavigator and
            // IDomainEventDispatcher through Di.Get.
            RegisterInstances();
        }

        private static void RegisterInstances()
        {
            Di.Set(CreateLogger());
            Di.Set((IUiThread)new UiThread());
            Di.Set<AppCommandMiddleWare>();
            // Relies on the registration just above; it exposes the resolved middleware as
            // ICommandSubscriber.
            Di.Set<ICommandSubscriber>(Di.Get<AppCommandMiddleWare>());

            Di.Set<ServerCommunicator>();
            Di.Set<AppHttpTool>();

            // The store is built directly, and this object is what gets registered as IAppStore
            // and supplies the registered dispatcher.
            var store = new AppStore(new AppReducer());
            store.Subscribe(Di.Get<AppCommandMiddleWare>());

            var dispatcher = store.Dispatcher;
            Di.Set(dispatcher);
            Di.Set<IAppStore>(store);

            Di.Set(new AppNavigator(Di.Get<IViewNavigator>(),
                dispatcher,
                Di.Get<IUiThread>()));

            Di.Set(Di.Get<IDomainEventDispatcher>());

            Di.Set<LicenseRepository>();

            Di.Set<MainWindowViewModel>();
            Di.Set<DetectViewModel>();
            Di.Set<VideoViewViewModel>();
            Di.Set<InstructionViewModel>();
            Di.Set<RecordingViewModel>();
            Di.Set<SaveAndSendViewModel>();

            Di.Set<SessionFactory>();
            Di.Set<SessionStoreFactory>();
            Di.Set<FrameReducerFactory>();
            Di.Set<AcceptActionFactory>();
            Di.Set<SessionMaskCopier>();
            Di.Set<AutoColorService>();
            // Create loads saved settings from the application folder, or returns an empty storage
            // if reading fails.
            Di.Set<IKeyValueStorage>(KeyValueStorage.Create());
        }

        private static ILogger CreateLogger()
        {
            var logger = new Logger();
            // The log path is read once here, so it carries the date of startup; reading it also
            // creates the application folders.
            logger.AddAppender(new FileLogAppender(MexConfig.Folder.PathToLogFile));
            return logger;
        }

    }
}
