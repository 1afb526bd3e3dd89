using System;
using System.Net;
using System.Net.Http;

/// <summary>
/// The start: builds the scene, then reads the user's commands from standard input, one a line.
/// </summary>
public static class Program
{
	/// <summary>Where the version check goes unless http_proxy names the update server's stand-in.</summary>
	public const string DEFAULT_UPDATE_PROXY = "http://127.0.0.1:8765";

	public static void Main()
	{
		HttpClient.DefaultProxy = new WebProxy(Environment.GetEnvironmentVariable("http_proxy") ?? DEFAULT_UPDATE_PROXY);
		Commands.frameMilliseconds = 1000 / 60;
		Scene.Build();
		string line;
		while ((line = Console.ReadLine()) != null) {
			Commands.Run(line);
		}
	}
}
