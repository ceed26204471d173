/*
 * Pairs a filter string with a TaskCompletionSource, so a pending string result can be completed
 * once that filter matches.
 */
using System;
using System.Threading.Tasks;

namespace AlveMex.Communication {
  internal class IscpResponseMonitor {
    public String Filter { get; }
    public TaskCompletionSource<string> TaskCompletionSource { get; }

    public IscpResponseMonitor(String command,TaskCompletionSource<string> taskCompletionSource) {
      Filter = command;
      TaskCompletionSource = taskCompletionSource;
    }

  }
}
