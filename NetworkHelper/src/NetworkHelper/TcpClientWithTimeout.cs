using System;
using System.Net.Sockets;

namespace NetworkHelper
{
    /// <summary>
    /// 带超时的 TCP 连接：Connect 在限定毫秒内连上则返回 TcpClient，超时则抛出 TimeoutException。
    /// </summary>
    public class TcpClientWithTimeout
    {
        private string hostname;
        private int port;
        private int timeout_milliseconds;

        public TcpClientWithTimeout(string hostname, int port, int timeout_milliseconds)
        {
            this.hostname = hostname;
            this.port = port;
            this.timeout_milliseconds = timeout_milliseconds;
        }

        public TcpClient Connect()
        {
            TcpClient client = new TcpClient();
            IAsyncResult result = client.BeginConnect(hostname, port, null, null);
            // A false WaitOne means the time ran out; the client is closed so the pending connect
            // does not keep the socket.
            if (!result.AsyncWaitHandle.WaitOne(timeout_milliseconds))
            {
                client.Close();
                throw new TimeoutException(string.Format("连接 {0}:{1} 超时（{2}毫秒）。", hostname, port, timeout_milliseconds));
            }
            try
            {
                // EndConnect rethrows the connect error, such as a refusal. The client is closed
                // on every failure path; on success the caller owns it.
                client.EndConnect(result);
            }
            catch
            {
                client.Close();
                throw;
            }
            return client;
        }
    }
}
