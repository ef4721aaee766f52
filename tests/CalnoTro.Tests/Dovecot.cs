/*
 * Runs a dovecot IMAP server on a free loopback port for the tests, with one user that logs in
 * with a plain password. The constructor writes a user file and a configuration that keeps every
 * runtime, state and log path inside a temporary folder, starts dovecot in the foreground, and
 * returns only once the port accepts a TCP connection. Dispose kills the server and deletes the
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CalnoTro.Tests
{
    /// <summary>
    /// A dovecot IMAP server of the tests' own on 127.0.0.1 (Debian's dovecot-imapd), with one
    /// user and plain login allowed; stopped after the tests.
    /// </summary>
    public sealed class Dovecot : IDisposable
    {
        public const string User = "tester";
        public const string Password = "secret";
        readonly string dir = Directory.CreateTempSubdirectory("dovecot-").FullName;
        readonly Process process;

        public Dovecot()
        {
            // Binding port 0 makes the system choose a free port; the listener is stopped at once
            // so that dovecot can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The mail user (nobody) writes the mail and home folders.
            File.SetUnixFileMode(dir, (UnixFileMode)0b111_101_101);
            foreach (var folder in new[] { "mail", "home" })
                File.SetUnixFileMode(Directory.CreateDirectory(Path.Combine(dir, folder)).FullName, (UnixFileMode)0b111_111_111);
            // passwd-file line: user name, the password with the {PLAIN} scheme, then empty
            // fields.
            File.WriteAllText(Path.Combine(dir, "users"), User + ":{PLAIN}" + Password + "::::::\n");
            File.WriteAllText(Path.Combine(dir, "dovecot.conf"), $@"
protocols = imap
listen = 127.0.0.1
base_dir = {dir}/run
state_dir = {dir}/state
log_path = {dir}/dovecot.log
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
mail_location = maildir:{dir}/mail/%u:LAYOUT=fs
namespace inbox {{
  inbox = yes
  separator = /
}}
passdb {{
  driver = passwd-file
  args = scheme=PLAIN {dir}/users
}}
userdb {{
  driver = static
  args = uid=nobody gid=nogroup home={dir}/home/%u
}}
service imap-login {{
  inet_listener imap {{
    address = 127.0.0.1
    port = {Port}
  }}
  inet_listener imaps {{
    port = 0
  }}
}}
");
            // -F keeps dovecot in the foreground, so this Process is the server itself and Dispose
            // can stop it.
            process = Process.Start(new ProcessStartInfo("dovecot", "-F -c " + Path.Combine(dir, "dovecot.conf")) { RedirectStandardError = true });
            var until = DateTime.Now.AddSeconds(20);
            // A refused connection is retried every 100 ms; once 20 seconds have passed or dovecot
            // has exited, the filter no longer matches and the SocketException leaves the
            // constructor.
            while (true)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", Port);
                    return;
                }
                catch (SocketException) when (DateTime.Now < until && !process.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public int Port { get; }

        public void Dispose()
        {
            // Kill(true) also ends the processes dovecot started, which would otherwise keep
            // running after the test.
            process.Kill(true);
            process.WaitForExit();
            Directory.Delete(dir, true);
        }
    }
}
