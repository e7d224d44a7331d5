// Stand-in for ServiceStack v3's client, written from its callers: IReturn<T> marks a request
// with the type of its response.
namespace ServiceStack.ServiceHost
{
    /// <summary>
    /// Marks a request DTO with the type of response it gets.
    /// </summary>
    public interface IReturn<TResponse>
    {
    }
}
