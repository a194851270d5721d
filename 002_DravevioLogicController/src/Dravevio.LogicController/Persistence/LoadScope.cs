/*
 * Holds a process-wide static Current scope that tells whether data is being loaded (FromLoader
 * true) or imported (false). The static constructor starts it as a loader scope. DoImport and
 * ForceLoadDataFromFile switch Current to an import scope. Disposing any scope replaces Current
 * with a new loader scope, whatever was current before.
 */
using System;

namespace Dravevio.LogicController.Persistence {
    public class LoadScope : IDisposable {

        public bool FromLoader { get; private set; }

        public static LoadScope Current { get; private set; }

        private LoadScope(bool fromLoader) {
            FromLoader = fromLoader;
        }

        static LoadScope () {
            Current = DoLoad();
        }

        public static LoadScope DoLoad() {
            Current = new LoadScope(true);
            return Current;
        }

        public static LoadScope DoImport() {
            Current = new LoadScope(false);
            return Current;
        }

        /// <summary>
        /// Behaves exactly like DoImport, so FromLoader ends up false.
        /// </summary>
        public static LoadScope ForceLoadDataFromFile() {
            Current = DoImport();
            return Current;
        }
        
        public void Dispose() {
            Current = DoLoad();
        }
    }
}
