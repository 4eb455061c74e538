/*
 * The listening loop shared by the stand-in servers (activation service, FogBugz, SharePoint,
 * update feed): an HttpListener on 127.0.0.1 only, served on a background thread that hands each
 * request to the server's Handle. A request whose handling throws is logged and aborted; the loop
 * ends when the listener is closed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LoopbackHttp
{
	/// <summary>
	/// A loopback HTTP server; subclasses answer the requests.
	/// </summary>
	public abstract class LoopbackHttpServer
	{
		HttpListener mListener;
		Thread mThread;
		int mPort;

		/// <summary>
		/// Gets whether the server is listening.
		/// </summary>
		protected bool IsRunning
		{
			get { return mListener != null; }
		}

		/// <summary>
		/// Gets the port listened on (valid while running).
		/// </summary>
		protected int Port
		{
			get { return mPort; }
		}

		/// <summary>
		/// Gets http://127.0.0.1:port/, or null while stopped.
		/// </summary>
		protected string BaseUrl
		{
			get { return mListener == null ? null : string.Format("http://127.0.0.1:{0}/", mPort); }
		}

		/// <summary>
		/// Starts listening on 127.0.0.1 at port; port 0 takes a free one.
		/// </summary>
		public void Start(int port)
		{
			if (mListener != null)
			{
				throw new InvalidOperationException("The server is already running.");
			}
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			mPort = port;
			mListener = new HttpListener();
			mListener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			mListener.Start();
			mThread = new Thread(serve);
			mThread.IsBackground = true;
			mThread.Name = GetType().Name;
			mThread.Start(mListener);
		}

		/// <summary>
		/// Stops listening.
		/// </summary>
		public void Stop()
		{
			if (mListener == null)
			{
				return;
			}
			HttpListener listener = mListener;
			mListener = null;
			listener.Close();
			mThread.Join(5000);
			mThread = null;
		}

		/// <summary>
		/// Answers one request.
		/// </summary>
		protected abstract void Handle(HttpListenerContext context);

		void serve(object state)
		{
			HttpListener listener = (HttpListener)state;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				catch (InvalidOperationException)
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(GetType().Name + ": " + e.Message);
					try { context.Response.Abort(); } catch (Exception) { }
				}
			}
		}
	}
}
