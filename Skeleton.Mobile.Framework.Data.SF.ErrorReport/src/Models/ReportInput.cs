/*
 * Request body for the error service's Report operation, serialized as XML under the reportInput
 * root with every element in the service's data-contract namespace. ErrorManager.SendReport fills
 * it from an ErrorReportModel plus device data, so the element names here must match what the
 * service expects.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models
{
    [XmlRoot("reportInput")]
    public class ReportInput
    {
        [XmlElement(ElementName = "AvailableMemory", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public ulong AvailableMemory { get; set; }
        /// <summary>
        /// Raw bytes of the optional database file; null when no database was requested or the file
        /// exceeded the size budget.
        /// </summary>
        [XmlElement(ElementName = "BackupData", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public byte[] BackupData { get; set; }
        /// <summary>
        /// Empty in reports built by SendReport.
        /// </summary>
        [XmlElement(ElementName = "CPU", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string CPU { get; set; }
        [XmlElement(ElementName = "Comment", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string Comment { get; set; }
        [XmlElement(ElementName = "Email", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string Email { get; set; }
        [XmlElement(ElementName = "Error", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string Error { get; set; }
        [XmlElement(ElementName = "ID_APLIKACE", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string ID_APLIKACE { get; set; }
        /// <summary>
        /// Nullable so the element can carry no value; SendReport sets it from its isInternal flag.
        /// </summary>
        [XmlElement(ElementName = "IsHidden", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public Nullable<bool> IsHidden { get; set; }
        /// <summary>
        /// XmlArray writes the attachments as child items of a single Logs element; SendReport
        /// leaves it null when no log produced data.
        /// </summary>
        [XmlArray(ElementName = "Logs", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public FileInfo[] Logs { get; set; }
        [XmlElement(ElementName = "OSEdition", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string OSEdition { get; set; }
        /// <summary>
        /// SendReport appends the device type to the OS name on a second line.
        /// </summary>
        [XmlElement(ElementName = "OSName", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string OSName { get; set; }
        /// <summary>
        /// Likewise carries the app version on a second line after the OS version.
        /// </summary>
        [XmlElement(ElementName = "OSVersion", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string OSVersion { get; set; }
        [XmlElement(ElementName = "SPVersion", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string SPVersion { get; set; }
        /// <summary>
        /// SendReport does not set ScreenData, so it stays null.
        /// </summary>
        [XmlElement(ElementName = "ScreenData", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public byte[] ScreenData { get; set; }
        [XmlElement(ElementName = "StackTrace", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string StackTrace { get; set; }
        [XmlElement(ElementName = "TotalMemory", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public ulong TotalMemory { get; set; }
    }
}
