using System;
using System.Messaging;
using System.Security.Principal;
using System.ServiceProcess;

namespace PeldaRa
{
    /// <summary>
    /// Message queuing helpers of the watcher service (GESCOMWatcherService).
    /// </summary>
    public static partial class GESCOMUtility
    {
        private const string MsmqQueuePath = @".\Private$\OBErpManagerQueue";

        /// <summary>
        /// Makes sure message queuing can be used before the product queue is opened; throws when it
        /// cannot. On Windows the MSMQ service must be installed and is started when stopped. Under
        /// Mono, System.Messaging is served by the RabbitMQ broker (Mono.Messaging.RabbitMQ): there
        /// MessageQueue.Exists only knows the queues this process has opened and queues have no
        /// permissions (SetPermissions is not implemented), so the product queue is opened here
        /// (the broker declares it on first use) and then counts as existing.
        /// </summary>
        public static void CheckForMsmq()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                new MessageQueue(MsmqQueuePath);
                return;
            }
            using (var msmq = new ServiceController("MSMQ"))
            {
                if (msmq.Status != ServiceControllerStatus.Running)
                {
                    msmq.Start();
                    msmq.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
        }

        /// <summary>Name of the "Everyone" group (SID S-1-1-0) in the language of the system.</summary>
        public static string GetEveryOneGroupName()
        {
            return new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)).ToString();
        }
    }
}
