// Stand-in for the desktop agent's AgentAutoUpdateService gRPC server, which the update helper asks before an
// update and tells the installer's exit code after it. Start: AgentAutoUpdateServer.exe <port> <can-continue: true|false>
using System;
using System.Threading.Tasks;
using Calrofen.Client.AutoUpdate;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;

namespace AgentAutoUpdateServer
{
    public class AgentAutoUpdateServiceImpl : AgentAutoUpdateService.AgentAutoUpdateServiceBase
    {
        private readonly bool canContinue;

        public AgentAutoUpdateServiceImpl(bool canContinue)
        {
            this.canContinue = canContinue;
        }

        public override Task<AutoUpdateWillHappenResponse> NotifyAutoUpdateWillHappen(Empty request, ServerCallContext context)
        {
            Console.WriteLine($"NotifyAutoUpdateWillHappen: answering can_continue_with_auto_update={canContinue}");
            return Task.FromResult(new AutoUpdateWillHappenResponse { CanContinueWithAutoUpdate = canContinue });
        }

        public override Task<Empty> NotifyAutoUpdateHasCompleted(AutoUpdateCompletedInfo request, ServerCallContext context)
        {
            Console.WriteLine($"NotifyAutoUpdateHasCompleted: installer_exit_code={request.InstallerExitCode}");
            return Task.FromResult(new Empty());
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server
            {
                Services = { AgentAutoUpdateService.BindService(new AgentAutoUpdateServiceImpl(bool.Parse(args[1]))) },
                Ports = { new ServerPort("127.0.0.1", int.Parse(args[0]), ServerCredentials.Insecure) }
            };
            server.Start();
            Console.WriteLine($"Agent auto-update service listening on 127.0.0.1:{args[0]}; close stdin to stop.");
            Console.In.ReadToEnd();
            server.ShutdownAsync().Wait();
        }
    }
}
