using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup {
	/// <summary>Points the per-user data folder (settings, saves, ships, PlayerPrefs) at a fresh temporary folder
	/// before any game class reads it.</summary>
	[ModuleInitializer]
	internal static void Init() {
		string home = Directory.CreateTempSubdirectory("spacegame-tests").FullName;
		Environment.SetEnvironmentVariable("HOME", home);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
	}

	/// <summary>Runs n frames of the engine stand-in.</summary>
	public static void Frames(int n) {
		for (int i = 0; i < n; i++) EngineHost.Frame();
	}
}
