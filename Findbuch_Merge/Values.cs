/*
 * Holds one source record for the merge: its shelf mark or the unitid elements that carry it, an
 * identifier, and the node to copy into the target. The properties are plain get/set with no
 * checks.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Findbuch_Merge
{
    public class Values
    {
        private string strSignature;
        private string strGUID;
        private XElement xMETSNode;
        private List<XElement> lsSignatures;

        public string Signature { get => strSignature; set => strSignature = value; }
        public string GUID { get => strGUID; set => strGUID = value; }
        public System.Xml.Linq.XElement METSNode { get => xMETSNode; set => xMETSNode = value; }
        public List<XElement> LsSignatures { get => lsSignatures; set => lsSignatures = value; }
    }
}
