/*
 * Carries a payload, a total count and an error string, all set once in the constructor and read
 * back together through GetDataOrErrorCode.
 */
namespace SylaLix.Shared.Utils.Api
{
    public class DataResult<T> where T : class, new()
    {
        private string? DataError { get; init; }
        private int DataTotalCount { get; init; }
        public T? Data { get; private init; }

        public DataResult(T? data, int dataTotalCount, string? dataError)
        {
            Data = data;
            DataTotalCount = dataTotalCount;
            DataError = dataError;
        }

        /// <summary>
        /// Returns the stored error, null included, and passes data and count out.
        /// </summary>
        public string? GetDataOrErrorCode(out T? data, out int dataTotalCount)
        {
            data = Data;
            dataTotalCount = DataTotalCount;
            return DataError;
        }
    }
}
