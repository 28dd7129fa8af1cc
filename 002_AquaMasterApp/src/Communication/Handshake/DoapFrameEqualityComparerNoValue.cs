/*
 * Treats two DoAP frames as equal when their subsystem and data-object indexes match, ignoring
 * their payload. The hash mixes only those two indexes, which keeps it consistent with Equals.
 * FinalState uses this comparer with Distinct, so one frame is kept per address.
 */
using System.Collections.Generic;
using AquaMaster.Core.Communication.DOAP;

namespace AquaMaster.App.Communication.Handshake
{
    internal class DoapFrameEqualityComparerNoValue : IEqualityComparer<DoapFrame>
    {
        public bool Equals(DoapFrame x, DoapFrame y)
        {
            return (x.DataObjIndex == y.DataObjIndex && x.SubsysIndex == y.SubsysIndex);
        }

        public int GetHashCode(DoapFrame v)
        {
            unchecked
            {
                int hashCode = (1*397);
                hashCode = (hashCode ^ v.DataObjIndex.GetHashCode())*397;
                hashCode = hashCode ^ v.SubsysIndex.GetHashCode();
                return hashCode;
            }
        }
    }
}
