extern alias updater;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using updater::updtr;
using updater::updtr.CommonNS;
using updater::updtr.RegistryWorkNS;
using UpdateProgressForm = updater::UpdateProgressForm;
using Xunit;

namespace Updtr.Tests
{
    // Mono's Windows Forms posts awaits to the first thread that ran a message loop: every test that shows a form runs it on this one thread.
    internal static class UiThread
    {
        public static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static UiThread()
        {
            var ui = new Thread(() => { foreach (Action run in Work.GetConsumingEnumerable()) run(); }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        public static void Run(Action body)
        {
            Exception fault = null;
            var done = new ManualResetEventSlim();
            Work.Add(() => { try { body(); } catch (Exception e) { fault = e; } finally { done.Set(); } });
            done.Wait();
            if (fault != null)
                throw fault;
        }
    }

    // The program's runs share one UI thread, and its installer step lists all processes: no other tests run beside them.
    [CollectionDefinition("updtr", DisableParallelization = true)]
    public class UpdaterCollection { }

    // The updater program (049_part) following what the downloader records in the registry (Mono keeps it under ~/.mono/registry).
    [Collection("updtr")]
    public class UpdaterTests : IDisposable
    {
        // Harmless stand-ins for the files the program starts: scripts that write their arguments to a marker beside them.
        private static readonly string folder = Path.Combine(Path.GetTempPath(), "updtr-tests");
        private static readonly string installed = Path.Combine(folder, "installed"), restarted = Path.Combine(folder, "restarted");
        private Exception programFault;

        static UpdaterTests()
        {
            // Transmitter asks the web for the version: point every request at a closed port of this machine.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            Directory.CreateDirectory(folder);
            string installer = Path.Combine(folder, Other.GetMSIName());
            Transmitter.UpdtrExecFullPath = Path.Combine(folder, "updtrexec");
            File.WriteAllText(installer, "#!/bin/sh\necho \"$@\" > '" + installed + "'\n");
            File.WriteAllText(Transmitter.UpdtrExecFullPath, "#!/bin/sh\necho \"$@\" > '" + restarted + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + installer + "\" " + Transmitter.UpdtrExecFullPath).WaitForExit();
        }

        public UpdaterTests()
        {
            File.Delete(installed);
            File.Delete(restarted);
            ForgetDownload();
        }

        public void Dispose()
        {
            OpenForm()?.Invoke(new Action(() => OpenForm().Close()));
            ForgetDownload();
        }

        private static void ForgetDownload()
        {
            foreach (string name in new[] { Transmitter.RegisterParameterPercentageName, Transmitter.RegisterParameterBytesRecievedName, Transmitter.RegisterParameterDownloadFolderName })
                RegistryWork.DeleteRegistryParameter(name, Transmitter.RegisterFolderPath);
        }

        // The downloaded installer in the recorded download folder.
        private static void Download() => RegistryWork.saveValueToRegistry(Transmitter.RegisterParameterDownloadFolderName, folder, Transmitter.RegisterFolderPath);

        private ManualResetEventSlim Start(Action body)
        {
            var done = new ManualResetEventSlim();
            UiThread.Work.Add(() => { try { body(); } catch (Exception e) { programFault = e; } finally { done.Set(); } });
            return done;
        }

        // Starts the program as its Main does.
        private ManualResetEventSlim StartProgram() => Start(() => typeof(UpdateProgressForm).Assembly.EntryPoint.Invoke(null, null));

        private void Wait(Func<bool> done, int seconds = 40)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(50))
                Assert.True(DateTime.Now < end, "timed out " + programFault);
        }

        private static UpdateProgressForm OpenForm() => Application.OpenForms.OfType<UpdateProgressForm>().FirstOrDefault(f => f.Visible);

        private static T OnForm<T>(Func<UpdateProgressForm, T> read)
        {
            UpdateProgressForm form = OpenForm();
            return form == null ? default(T) : (T)form.Invoke(new Func<T>(() => read(form)));
        }

        private static bool InErrorState() => OnForm(f => f.Visible && !f.statusLabel.Visible);

        private static void Close(ManualResetEventSlim program)
        {
            OpenForm()?.Invoke(new Action(() => OpenForm().Close()));
            Assert.True(program.Wait(60000));
        }

        [Fact]
        public void PollsRecordedPercentageAndInstallsAt100()
        {
            Download();
            RegistryQ.SetPercentage("30");
            var program = StartProgram();
            Wait(() => OnForm(f => f.progressBar.Value) == 30);
            RegistryQ.SetPercentage("100");
            Assert.True(program.Wait(60000));
            Wait(() => File.Exists(installed));
            Assert.False(RegistryQ.isPercentageFieldExist());
            Assert.Null(programFault);
        }

        [Theory]
        [InlineData(null, 2)]
        [InlineData("40", 40)]
        public void StalledOrMissingPercentageShowsErrorState(string percentage, int seconds)
        {
            Download();
            if (percentage != null)
                RegistryQ.SetPercentage(percentage);
            var program = StartProgram();
            Wait(InErrorState, seconds);
            Close(program);
            Assert.False(File.Exists(installed));
        }

        [Fact]
        public void UnhandledExceptionShowsDetailsLink()
        {
            RegistryQ.SetPercentage("60");
            var program = StartProgram();
            Wait(() => OnForm(f => f.progressBar.Value) == 60);
            // Mono drops a fault of an async handler, so the fault is raised as the message loop raises an unhandled one.
            OnForm(f => { Application.OnThreadException(new ArgumentNullException("path")); return 0; });
            Assert.True(OnForm(f => f.errorDetailLink.Visible));
            Assert.Contains(nameof(ArgumentNullException), OnForm(f => f.errorDetails));
            Close(program);
        }

        [Fact]
        public void DownloadRecordedCompleteInstallsAtOnce()
        {
            Download();
            RegistryQ.SetPercentage(Transmitter.Hundred100Value);
            var program = StartProgram();
            Wait(() => File.Exists(installed));
            Assert.True(program.Wait(60000));
            Assert.Null(programFault);
        }

        [Fact]
        public void LaunchingTheDownloaderStopsTheOneRunning()
        {
            string running = Path.Combine(folder, "updtrexec-old");
            File.Copy("/bin/sleep", running, true);
            var old = System.Diagnostics.Process.Start(running, "30");
            Runner.RunUpdtrExec(Path.Combine(folder, "download"), false);
            Assert.True(old.WaitForExit(10000));
        }

        [Fact]
        public void LaunchedDownloaderIsGivenTheInstallerFileInTheDownloadFolder()
        {
            Assert.True(Runner.RunUpdtrExec(false));
            Wait(() => File.Exists(restarted) && File.ReadAllText(restarted).Length > 0);
            string file = File.ReadAllText(restarted).Split(' ')[0];
            Assert.Equal(Other.GetMSIName(), Path.GetFileName(file));
            Assert.Equal(Transmitter.DonwnloadFolder, Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(file))));
        }

        [Fact]
        public void DownloadRecordedFailedRestartsDownloaderAndShowsErrorState()
        {
            RegistryQ.SetPercentage(Transmitter.ErrorValue);
            var program = Start(() =>
            {
                var form = new UpdateProgressForm();
                RegistryQ.SetPercentage(Transmitter.ErrorValue); // the restarted download fails again: no network here
                Application.Run(form);
            });
            Wait(InErrorState);
            Close(program);
            Wait(() => File.Exists(restarted));
            Assert.Contains(Other.GetMSIFullWebName(), File.ReadAllText(restarted));
        }
    }
}
