using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the scene through the player's own code and drives it with the player's commands.</summary>
public static class Host
{
	/// <summary>A free port on this machine: the version check goes there, never to the address in VersionHelper.</summary>
	public static readonly int Port = FreePort();

	static Host() => HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Port);

	public static ProcessManager Start(params string[] commands)
	{
		ProcessManager manager = Scene.Build();
		Run(commands);
		return manager;
	}

	public static void Run(params string[] commands) => Array.ForEach(commands, Commands.Run);

	public static T Get<T>(string path) => Commands.Find(path).GetComponent<T>();

	/// <summary>Webcam chosen, device 1 the hand, device 2 the camera controller at (0, 1, -2), the lens at
	/// the controller, view points at (-1, 1, 1) and (1, 1, 1): the camera ends up looking straight ahead.</summary>
	public static ProcessManager ToAdjust() => Start("webcam Cam", "frames 1", "click NextButton",
		"connect 1 Ctrl A", "connect 2 Ctrl B", "pose 1 0 1 0 0 0 0", "pose 2 0 1 -2 0 0 0", "frames 2",
		"press 1 trigger", "frames 1", "release 1 trigger", "pose 1 0 1 -1.9 0 0 0", "press 1 grip", "frames 1", "release 1 grip",
		"pose 1 -1 1 1.1 0 0 0", "frames 1", "press 1 grip", "frames 1", "release 1 grip",
		"pose 1 1 1 1.1 0 0 0", "frames 1", "press 1 grip", "frames 1", "release 1 grip",
		"press 1 trigger", "frames 1", "release 1 trigger", "frames 2");

	/// <summary>What the action writes to standard output and standard error.</summary>
	public static string Output(Action action)
	{
		TextWriter output = Console.Out, error = Console.Error;
		StringWriter written = new StringWriter();
		Console.SetOut(written);
		Console.SetError(written);
		try {
			action();
		} finally {
			Console.SetOut(output);
			Console.SetError(error);
		}
		return written.ToString();
	}

	private static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
