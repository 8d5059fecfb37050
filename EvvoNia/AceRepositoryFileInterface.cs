using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.IO;

namespace EvvoNia
{
    /// <summary>
    /// Defines the methods available for WCF RPC
    /// </summary>
    [ServiceContract]
    public interface AceRepositoryFileInterface
    {
        /// <summary>
        /// Retrieves the compiled format of a file or template
        /// </summary>
        /// <param name="fileName">Name of file to retrieve as recorded in repository</param>
        /// <param name="fileVersion">Version of file to retrieve</param>
        /// <param name="fileType">Type of file: IMAGE, TEMPLATE, or SCENARIO ("OBJECT" not permitted)</param>
        [OperationContract]
        Stream GetRepositoryFile(string fileName, Int32 fileVersion, RepositoryFileType fileType);
    }
}
