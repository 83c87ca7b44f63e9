/*
 * Wraps a platform UDP client behind text messages. Send encodes a string with the configured
 * Encoding, UTF8 by default, and passes every byte to the abstract byte-array Send. Platform
 * receive code calls ReceiveBody, which decodes the whole datagram and raises MessageReceived with
 * the sender's host and port in MessageArgs.
 */
using System;
using System.Text;

namespace Skeleton.Mobile.Framework.Device.Network
{
    public class MessageArgs : EventArgs
    {
        public string Message { get; private set; }
        public string Hostname { get; private set; }
        public int Port { get; private set; }

        public MessageArgs(string message, string hostname, int port)
        {
            this.Message = message;
            this.Hostname = hostname;
            this.Port = port;
        }
    }

    public abstract class AbsUdpClientManager : IDisposable
    {
        public Encoding Encoding { get; set; }

        public int Port { get; set; }

        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// The empty default handler means raising the event never hits null, even with no
        /// subscribers.
        /// </summary>
        public event EventHandler<MessageArgs> MessageReceived = delegate { };

        public AbsUdpClientManager(int port)
            : this(port, Encoding.UTF8)
        { }
        public AbsUdpClientManager(int port, Encoding encoding)
        {
            this.Port = port;
            this.Encoding = encoding;
        }

        public virtual int Send(string dgram, string ipAddress, int port)
        {
            byte[] bytes = Encoding.GetBytes(dgram);
            return this.Send(bytes, bytes.Length, ipAddress, port);
        }

        public abstract int Send(byte[] dgram, int bytes, string ipAddress, int port);

        public abstract void StartReceive(object state);

        protected virtual void ReceiveBody(object state, string ipAddress, int port, byte[] dgram)
        {
            // Decodes with whatever Encoding is set at the time of receipt, so changing it affects
            // both sending and receiving.
            string message = this.Encoding.GetString(dgram, 0, dgram.Length);
            this.MessageReceived(this, new MessageArgs(message, ipAddress, port));
        }

        public abstract void Dispose();
    }
}
