// Stand-in: the SxS data service peer, which is not in the tree. It publishes one RemoteObject
// over IPC where DataManagementLib.IPCClientSetting looks for it, and counts the transfer
// notifications (RemoteObject.DataTrance) that clients send after changing the database.
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    public static class SxSDataService
    {
        private static IpcServerChannel Channel;
        private static RemoteObject Published;
        private static int transfers;

        /// <summary>Notifications received since Start.</summary>
        public static int Transfers { get { return transfers; } }

        public static void Start()
        {
            Channel = new IpcServerChannel(DataManagementLib.IPCPortName);
            ChannelServices.RegisterChannel(Channel, false);
            Published = new RemoteObject();
            Published.OnTrance += e => Interlocked.Increment(ref transfers);
            RemotingServices.Marshal(Published, DataManagementLib.IPCObjectURI);
            transfers = 0;
        }

        public static void Stop()
        {
            RemotingServices.Disconnect(Published);
            ChannelServices.UnregisterChannel(Channel);
            Channel = null;
        }

        public static void Main()
        {
            Start();
            Console.WriteLine("Publishing ipc://" + DataManagementLib.IPCPortName + "/" + DataManagementLib.IPCObjectURI + "; Enter stops.");
            Console.ReadLine();
            Stop();
        }
    }
}
