using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Every test shares the one engine state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player run as the program joins it: a private home folder, the two scenes registered, typed commands.
public sealed class PlayerRun : IDisposable
{
	public readonly string Home = Path.Combine(Path.GetTempPath(), "catalogue-test-" + Guid.NewGuid().ToString("N"));

	// With a server: the demo login on it saved, as the login dialog saves it.
	public PlayerRun(CatalogServer server = null)
	{
		Directory.CreateDirectory(Home);
		Environment.SetEnvironmentVariable("HOME", Home);
		// Static state as a new process starts with it: in-process runs share it.
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		GLB.calledFromToolkit = false;
		GLB.filter = "";
		DataModule.offlineItems.Clear();
		DataModule.allOfflineItems.Clear();
		GLB.searchData = new SearchData();
		if (server != null)
			GLB.SaveLoginData("Demo", "Demo", "demo", server.Url);
	}

	public string Documents { get { return Path.Combine(Home, "Documents"); } }

	// Runs the player on these commands in this process and gives what it printed.
	public string Play(params string[] commands)
	{
		Environment.SetEnvironmentVariable("HOME", Home);
		Host.Reset();
		Host.RegisterScene(0, MenuScene.Build);
		Host.RegisterScene(1, ModelScene.Build);
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Host.Run(new StringReader(string.Join("\n", commands) + "\n"));
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	// Runs the built player as its own process, with start options.
	public string PlayProcess(string[] options, params string[] commands)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
		foreach (string option in options)
			start.ArgumentList.Add(option);
		start.Environment["HOME"] = Home;
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(string.Join("\n", commands) + "\n");
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	public void Dispose()
	{
		Host.Reset();
		try { Directory.Delete(Home, true); } catch (IOException) { }
	}
}

// What a player run printed.
public static class PlayerOutput
{
	// The output cut at each dump's closing clipboard line.
	public static string[] Dumps(string output)
	{
		return Regex.Split(output, @"^clipboard: .*$", RegexOptions.Multiline);
	}

	// The texts shown by the objects whose path ends with pathEnd, in dump order.
	public static List<string> Texts(string output, string pathEnd)
	{
		return Regex.Matches(output, "^/[^|\n]*" + Regex.Escape(pathEnd) + " \\| Text \"(.*)\"\r?$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
	}
}

// The catalogue server stand-in, started on a free port over a copy of its sample catalogue.
public sealed class CatalogServer : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "catalogue-server-" + Guid.NewGuid().ToString("N"));
	public readonly string Url;
	readonly Process process;

	public CatalogServer()
	{
		Copy(Path.Combine(ProjectFolder(), "stubs", "server", "catalog"), Folder);
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port;
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
		start.ArgumentList.Add(port.ToString());
		start.ArgumentList.Add(Folder);
		process = Process.Start(start);
		string line;
		while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("Listening"))
		{
		}
		new System.Threading.Thread(() => process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
	}

	public static string ProjectFolder()
	{
		string folder = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(folder, "Assembly-CSharp.csproj")))
			folder = Path.GetDirectoryName(folder);
		return folder;
	}

	static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from))
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		foreach (string folder in Directory.GetDirectories(from))
			Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
	}

	static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

	public string Get(string pathAndQuery)
	{
		return http.GetStringAsync(Url + pathAndQuery).Result;
	}

	public void Dispose()
	{
		try { process.Kill(); process.WaitForExit(); } catch (InvalidOperationException) { }
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}
}
