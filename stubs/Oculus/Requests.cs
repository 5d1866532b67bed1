// Stand-in for Oculus.Platform.Request, Message and Error (Oculus Platform SDK): a request completes
// later, and its OnComplete callback runs only from Request.RunCallbacks, in order, as the SDK does.
using System;

namespace Oculus.Platform
{
    public class Request
    {
        readonly Loopback service = Loopback.Current;
        Message.Callback callback;

        internal Request()
        {
        }

        public Request OnComplete(Message.Callback callback)
        {
            this.callback = callback;
            return this;
        }

        // Runs the replies and notifications that arrived so far (all of them when limit is 0).
        public static void RunCallbacks(uint limit = 0) => Loopback.Pump(limit);

        internal virtual void Deliver(Message message) => callback?.Invoke(message);

        internal void Complete(Message message) => service.Post(() => Deliver(message));

        // Completes with success, or with an error when error is not null.
        internal Request Done(string error)
        {
            Complete(new Message(error == null ? null : new Error(error)));
            return this;
        }
    }

    public sealed class Request<T> : Request
    {
        Message<T>.Callback callback;

        internal Request()
        {
        }

        public Request<T> OnComplete(Message<T>.Callback callback)
        {
            this.callback = callback;
            return this;
        }

        internal override void Deliver(Message message)
        {
            base.Deliver(message);
            callback?.Invoke((Message<T>)message);
        }

        internal Request<T> Answer(T data)
        {
            Complete(new Message<T>(data, null));
            return this;
        }

        internal Request<T> Fail(string error)
        {
            Complete(new Message<T>(default(T), new Error(error)));
            return this;
        }
    }

    public class Message
    {
        readonly Error error;

        public delegate void Callback(Message message);

        internal Message(Error error) => this.error = error;

        public bool IsError => error != null;

        public virtual Error GetError() => error;
    }

    public class Message<T> : Message
    {
        public new delegate void Callback(Message<T> message);

        internal Message(T data, Error error) : base(error) => Data = data;

        public T Data { get; }
    }

    public class Error
    {
        internal Error(string message) => Message = message;

        public string Message { get; }
    }
}
