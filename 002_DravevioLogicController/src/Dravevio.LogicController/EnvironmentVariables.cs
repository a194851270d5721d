/*
 * Central list of environment variable names for the layout, load-state, cycle-time and
 * persistence files, the persistence write interval, the log level, the watchdog and HTTP server
 * switches, the HTTP port and the pipes root. Each property returns a fixed string, usable as the
 * variableName passed to Environment.Get.
 */
namespace Dravevio.LogicController
{
    public static class EnvironmentVariables
    {
        public static string LayoutFile { get { return "ENGINE_LAYOUT_FILE"; } }

        public static string LoadstateFile { get { return "ENGINE_LOADSTATE_FILE"; } }

        public static string CycleTimeFile { get { return "ENGINE_CYCLETIME_FILE"; } }

        public static string PersistenceFile { get { return "ENGINE_PERSISTENCE_FILE"; } }

        public static string PersistenceWriteInterval { get { return "ENGINE_PERSISTENCE_WRITE_INTERVAL"; } }

        public static string LogLevel { get { return "ENGINE_LOG_LEVEL"; } }

        public static string WatchdogEnabled { get { return "ENGINE_WATCHDOG_ENABLED"; } }

        public static string HttpServerEnabled { get { return "ENGINE_HTTPSERVER_ENABLED"; } }

        public static string HttpServerPort { get { return "ENGINE_HTTPSERVER_PORT"; } }

        public static string PipesRoot { get { return "ENGINE_PIPES_ROOT"; } }
    }
}
