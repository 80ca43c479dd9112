/*
 * Request body with one flag; an absent IsActive key deserializes as false.
 */
namespace SylaLix.Shared.PublicApi.Utils
{
    public class SetStateRequest
    {
        public bool IsActive { get; init; }
    }
}
