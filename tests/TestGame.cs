using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.BrateVex.Scripts.Infra;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A run of the host's scene in a data folder of its own, with the errors and exceptions the
    /// run logged.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        public readonly string DataPath;
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Logs = new List<string>();
        public Session Session;

        public TestGame(bool example = false, string dataPath = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Debug.Logged += OnLogged;
            // The same random draws in every session, whichever tests ran before.
            UnityEngine.Random.InitState(0);
            Session = new Session(DataPath, example);
        }

        private void OnLogged(LogType type, string message)
        {
            Logs.Add(message);
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(message);
        }

        /// <summary>Boots the game: the frames until Game is initialised and the fade is over.</summary>
        public TestGame Boot()
        {
            for (var i = 0; i < 300 && !Game.Instance.Initialized; i++) Session.Frames(1);
            Assert.True(Game.Instance.Initialized, "the game did not initialise");
            Session.Wait(2.5f);
            return this;
        }

        public void Run(params string[] commands)
        {
            foreach (var command in commands) Session.Execute(command);
        }

        public void Click(string name)
        {
            Assert.True(Session.Click(name), "nothing to click named " + name);
        }

        public string Screen { get { return Session.Show(); } }

        public bool Logged(string part)
        {
            return Logs.Any(line => line.Contains(part));
        }

        public void Dispose()
        {
            Debug.Logged -= OnLogged;
        }
    }
}
