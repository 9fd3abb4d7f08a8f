using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, in a state as fresh as a new process: every object is
/// destroyed, every static of the game, the stand-ins and the player is back at its start value,
/// and PlayerPrefs live in a new file unless a restart is asked for.
/// </summary>
public static class TestGame
{
	public static StringWriter output = new StringWriter();

	static string prefsFile;
	static readonly List<(FieldInfo field, object value)> statics = new List<(FieldInfo, object)>();

	//---------------------------------------------------------------------------------------
	static TestGame()
	{
		Assembly[] assemblies = { typeof(App).Assembly, typeof(GameObject).Assembly, typeof(Player).Assembly };
		foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
		{
			// The engine resets itself; its statics are not the game's.
			if (type.ContainsGenericParameters || type.Namespace == "UnityEngine" || (type.Namespace ?? "").StartsWith("UnityEngine.") && type.Namespace != "UnityEngine.Purchasing") continue;
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsLiteral || field.IsInitOnly) continue;
				statics.Add((field, Copy(field.GetValue(null))));
			}
		}
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
	}

	//---------------------------------------------------------------------------------------
	static object Copy(object value)
	{
		// A start collection comes back as a new one with the start contents.
		if (value is ICollection && value.GetType().IsGenericType && !value.GetType().IsArray)
		{
			return Activator.CreateInstance(value.GetType(), value);
		}
		return value;
	}

	//---------------------------------------------------------------------------------------
	public static void Boot(bool keepPrefs = false, int width = 1080, int height = 1920)
	{
		Engine.Reset();
		foreach ((FieldInfo field, object value) in statics)
		{
			field.SetValue(null, Copy(value));
		}

		if (!keepPrefs || prefsFile == null)
		{
			prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
		}
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);

		output = new StringWriter();
		Console.SetOut(TextWriter.Synchronized(output));
		Player.Boot(width, height);
	}

	//---------------------------------------------------------------------------------------
	/// <summary>
	/// A later run: the first level is won, so the Logo leads to the Lobby.
	/// </summary>
	public static void BootToLobby(bool keepPrefs = false, System.Action beforeStart = null)
	{
		TestGame.Boot(keepPrefs);
		if (beforeStart != null) beforeStart();
		Player.Wait(1);
		Profile.preset.levels[0].state = LevelState.Completed;
		Player.Wait(6);
		Assert.Equal("Lobby", ScenesManager.currentScene);
	}

	//---------------------------------------------------------------------------------------
	/// <summary>
	/// Answers every request that goes through http_proxy with the given body, until disposed.
	/// </summary>
	public static IDisposable Serve(string body)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					using (NetworkStream stream = client.GetStream())
					{
						byte[] buffer = new byte[8192];
						stream.Read(buffer, 0, buffer.Length);
						byte[] content = Encoding.UTF8.GetBytes(body);
						byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
						stream.Write(head, 0, head.Length);
						stream.Write(content, 0, content.Length);
					}
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		return new Stop(() =>
		{
			listener.Stop();
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
		});
	}

	//---------------------------------------------------------------------------------------
	class Stop : IDisposable
	{
		readonly Action action;
		public Stop(Action action) { this.action = action; }
		public void Dispose() { action(); }
	}
}
