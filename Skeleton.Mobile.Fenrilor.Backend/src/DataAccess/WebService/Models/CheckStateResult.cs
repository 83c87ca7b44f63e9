/*
 * Holds the result of a state check: a message, three optional flags and an optional code.
 * ToString lists Message and the flags but leaves out Code, and any null flag prints as empty.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    /// <summary>
    ///  Check State result.
    /// </summary>
    public class CheckStateResult
    {
        public string Message { get; set; }
        public bool? ShowPage { get; set; }
        public bool? IsUpdate { get; set; }
        public bool? IsContinue { get; set; }
        public int? Code { get; set; }

        public override string ToString()
        {
            return
                $"CheckStateResult - Message: {Message}, ShowPage: {ShowPage}, IsUpdate: {IsUpdate}, IsContinue: {IsContinue}";
        }
    }
}
