using Google.Protobuf;
using System.Threading.Tasks;


namespace IXDEFEN.Jobs.Worker
{
    /// <summary>
    /// Defines an object that is used for IPC communications
    /// </summary>
    /// <remarks>A pipeline is a one way communication channel between a process and a 
    /// worker. It is used to make a request (wait for response) and make a fire and forget
    /// notification (no response.)  It is expected the option for streaming continues
    /// to be available.</remarks>
    internal interface IPipeline
    {
        /// <summary>
        /// Makes a request to the runner
        /// </summary>
        /// <param name="payload">Data associated with the request</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation</returns>
        /// <remarks>Like other Task based APIs, the result may not be immediately available and a put request 
        /// may not immediately succede</remarks>
        Task<IMessage> RequestAsync( IMessage payload );
    }
}
