/*
 * Defines a .NET Remoting object whose DataTrance method raises the OnTrance event for its
 * subscribers, and keeps the object alive by attaching a sponsor to its lifetime lease.
 */
using System;
using System.Runtime.Remoting.Lifetime;   

namespace Sony.MemoryCardManagementUtility.SxS.DataManagement
{
    public class RemoteObject :MarshalByRefObject
    {
        public class RMOBJ_EventArg:EventArgs
        {
        }
        public delegate void CallEventHandler(RMOBJ_EventArg e);

        private CRMySponsor sponsor;

        public event CallEventHandler OnTrance;
        public void DataTrance()
        {
            // Nothing happens when no handler is attached.
            if (OnTrance != null)
            {
                OnTrance(new RMOBJ_EventArg());
            }

        }
        public override Object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            // The sponsor is registered only while the lease is still in its initial state, so it
            // is attached once, when the lease is first set up.
            if (lease.CurrentState == LeaseState.Initial)
            {
                sponsor = new CRMySponsor();
                lease.Register(sponsor);
            }
            return lease;
        }
    }

    internal class CRMySponsor : MarshalByRefObject, ISponsor
    {
        private bool canRenewal;           

        public CRMySponsor()
        {
            canRenewal = true;
        }

        public bool CanRenewal
        {
            get { return canRenewal; }
            set { canRenewal = value; }
        }

        /// <summary>
        /// Each call extends the lease by five minutes while CanRenewal is true. Returning zero
        /// lets the lease expire.
        /// </summary>
        public TimeSpan Renewal(ILease lease)
        {
            if (this.canRenewal)
            {
                return new TimeSpan(0, 5, 0);
            }
            else
            {
                return TimeSpan.Zero;
            }
        }

    }
}
