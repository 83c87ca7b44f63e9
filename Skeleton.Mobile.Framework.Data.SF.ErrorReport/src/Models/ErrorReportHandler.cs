/*
 * Callback signature that receives a finished ErrorReportModel.
 */
namespace Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models
{
    public delegate void ErrorReportHandler(ErrorReportModel errorReportData);
}
