/*
 * One row of a downloaded list, which ListWebRepositoryService maps into ID-item lists.
 */
namespace Skeleton.Mobile.Framework.Data.SF.Contracts.Models
{
    public interface IListAll
    {
        string ID { get; set; }
        bool IsActive { get; set; }
        string DisplayName { get; set; }
        string ResourceKey { get; set; }
        string Note { get; set; }
    }
}
