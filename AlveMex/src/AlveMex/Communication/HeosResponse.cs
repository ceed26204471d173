/*
 * One pending HEOS request. The constructor extracts the command name from the URI, and the read
 * loop's SetResult stores the outcome and completes Task, which SendRequest awaits.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    class HeosResponse
    {
        public String Command { get; }
        public String Message { get; private set; }
        public JToken Payload { get; private set; }
        public Boolean Success { get; private set; }
        TaskCompletionSource<bool> TaskCompletionSource { get; }
        public Task Task => TaskCompletionSource.Task;

        public HeosResponse(String uri)
        {
            if (!uri.StartsWith("heos://"))
            {
                throw new InvalidOperationException();
            }

            int paramIndex = uri.IndexOf("?");
            if (paramIndex != -1)
            {
                this.Command = uri.Substring(7, paramIndex - 7);
            }
            else
            {
                this.Command = uri.Substring(7);
            }

            this.TaskCompletionSource = new TaskCompletionSource<bool>();
        }

        public void SetResult(String result, String message, JToken payload)
        {
            this.Success = result == "success";
            this.Message = message;
            this.Payload = payload;
            // TrySetResult keeps the first outcome. A second reply overwrites Success, Message and
            // Payload, but Task is already complete.
            this.TaskCompletionSource.TrySetResult(this.Success);
        }
    }
}
