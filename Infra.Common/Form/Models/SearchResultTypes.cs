/*
 * Tags which of three categories a search result belongs to.
 */
namespace Infra.Common.Form.Models
{
    public enum SearchResultTypes
    {
        KeHoach, Chat, ChiPhi
    }

}
