using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Nfc;
using Android.OS;
using AquaMaster.App.Droid;
using AquaMasterDevice;
using Autofac;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>The in-process tests share one started app: Forms, MvvmCross and Setup start once per process.</summary>
    [CollectionDefinition("InProcess")]
    public class InProcessCollection : ICollectionFixture<PhoneFixture>
    {
    }

    /// <summary>
    /// The app started in this process as the host program starts it (MainActivity.Launch), with its data in a temp
    /// folder. Its main thread is a thread of its own that runs the posted work all the time, as a phone's does.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        private readonly object _gate = new object();
        private int _idleCount;
        private Exception _fault;

        public PhoneFixture()
        {
            Directory.CreateDirectory(Path.Combine(DataDir, ".config"));
            Directory.CreateDirectory(Path.Combine(DataDir, "Documents"));
            Environment.SetEnvironmentVariable("HOME", DataDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataDir, ".config"));
            Android.Content.Context.StorageRoot = Path.Combine(DataDir, "android");
            new Thread(Loop) { IsBackground = true, Name = "main" }.Start();
            Run(() =>
            {
                Activity = new MainActivity();
                Activity.Launch();
            });
        }

        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "aqm-phone-" + Guid.NewGuid().ToString("N"));

        public MainActivity Activity { get; private set; }

        public IContainer Container => Setup.Container;

        /// <summary>Runs the action on the main thread and returns once that thread has been idle for a moment.</summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                MainThread.Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            lock (_gate)
            {
                for (var target = _idleCount + 1; _idleCount < target;)
                    Monitor.Wait(_gate);
                error = error ?? _fault;
                _fault = null;
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public T Run<T>(Func<T> func)
        {
            var result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>The device is held to the phone until its exchanges stop, then taken away (the host's `tap`).</summary>
        public void Tap(AquaMaster4Device device)
        {
            var tag = device.CreateTag();
            var before = device.Exchanges;
            Assert.True(Run(() => NfcAdapter.GetDefaultAdapter(Activity).DispatchTag(tag)));
            var start = DateTime.UtcNow;
            while (device.Exchanges == before ? DateTime.UtcNow - start < TimeSpan.FromSeconds(5)
                       : DateTime.UtcNow - device.LastExchange < TimeSpan.FromSeconds(1))
                Thread.Sleep(100);
            tag.Remove();
            Run(() => { });
        }

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        private void Loop()
        {
            MainThread.Attach();
            while (true)
            {
                try
                {
                    // A view model that polls keeps the thread from ever going quiet: a round ends after a while.
                    MainThread.RunUntilIdle(Quiet, TimeSpan.FromSeconds(3));
                }
                catch (Exception e)
                {
                    // On a phone the app would stop: the next Run reports it.
                    lock (_gate)
                        _fault = _fault ?? e;
                }
                lock (_gate)
                {
                    _idleCount++;
                    Monitor.PulseAll(_gate);
                }
            }
        }
    }
}
