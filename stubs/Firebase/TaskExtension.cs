// Stands in for Firebase's task extension (Firebase.Extensions): the continuation runs on the game's
// main thread, at the start of the engine stand-in's next frame after the task ends.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            TaskCompletionSource<bool> ran = new TaskCompletionSource<bool>();
            task.ContinueWith(t => Engine.NextFrame(() => { continuation(t); ran.SetResult(true); }));
            return ran.Task;
        }
    }
}
