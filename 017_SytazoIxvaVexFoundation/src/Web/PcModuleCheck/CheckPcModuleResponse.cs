/*
 * Module check result parsed with populate-based parsing, with the envelope's data section bound
 * to EntryCollection.
 */
using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Web.PcModuleCheck
{
    [DataContract]
    public class CheckPcModuleResponse : CloudResponseByPopulateBase
    {
        [DataMember(Name = "data")]
        public ModuleEntryCollection EntryCollection { get; set; }
    }
}
