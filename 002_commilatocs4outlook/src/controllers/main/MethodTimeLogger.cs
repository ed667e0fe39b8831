using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;

namespace com.milato.cs4outlook.controllers.main
{
    /// <summary>
    /// Measures how long named steps take: RegisterMethod starts a step, UnRegisterMethod stops
    /// it, PrintResult lists the stopped steps with their durations.
    /// </summary>
    public class MethodTimeLogger
    {
        public static MethodTimeLogger TimeLogger { get; } = new MethodTimeLogger();

        private readonly Dictionary<string, Stopwatch> _running = new Dictionary<string, Stopwatch>();
        private readonly List<KeyValuePair<string, TimeSpan>> _results = new List<KeyValuePair<string, TimeSpan>>();

        /// <summary>Starts the step; without a name it is named after the calling method.</summary>
        public void RegisterMethod([CallerMemberName] string name = null)
        {
            lock (_running)
                _running[Name(name)] = Stopwatch.StartNew();
        }

        public void UnRegisterMethod([CallerMemberName] string name = null)
        {
            lock (_running)
            {
                if (!_running.TryGetValue(Name(name), out Stopwatch watch))
                    return;
                watch.Stop();
                _running.Remove(Name(name));
                _results.Add(new KeyValuePair<string, TimeSpan>(Name(name), watch.Elapsed));
            }
        }

        public string PrintResult()
        {
            var text = new StringBuilder("Measured times:");
            lock (_running)
                foreach (var result in _results)
                    text.AppendLine().AppendFormat("{0}: {1} ms", result.Key, (long)result.Value.TotalMilliseconds);
            return text.ToString();
        }

        private static string Name(string name) => string.IsNullOrEmpty(name) ? "unnamed" : name;
    }
}
