/*
 * Declares, as a WCF service contract, the remote operations clients call to manage repository
 * users and files. It covers listing, reading, adding and deleting users, listing files of one
 * type, reading a file's current version and history, and checking files out, in, back or out with
 * override. Each method carries OperationContract, so all of them are exposed to clients.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;


namespace EvvoNia
{
  [ServiceContract]
  public interface AceRepositoryInterface
  {
    [OperationContract]
    List<String> GetRepositoryUserNames();

    [OperationContract]
    RepositoryUserInfo GetRepositoryUserDetails(string username);

    [OperationContract]
    bool AddRepositoryUser(RepositoryUserInfo userInfo);

    [OperationContract]
    bool DeleteRepositoryUser(string userName);

    [OperationContract]
    List<RepositoryFileInfo> GetRepositoryFiles(RepositoryFileType fileType);

    [OperationContract]
    RepositoryFileInfo GetRepositoryCurrentFileVersion(string fileName, RepositoryFileType fileType);

    [OperationContract]
    List<RepositoryFileInfo> GetRepositoryFileVersionHistory(string fileName, RepositoryFileType fileType);

    [OperationContract]
    bool CheckOutFile(String fileName, String userName, String description, RepositoryFileType fileType);

    [OperationContract]
    bool CheckInFile(String fileName, String userName, String description, RepositoryFileType fileType);

    [OperationContract]
    bool RevertFile(String fileName, String userName, RepositoryFileType fileType);

    [OperationContract]
    bool CanStoreRepositoryFile(String fileName, string userName, RepositoryFileType fileType);

    /// <summary>
    /// Takes file content as a byte array plus a separate length and a first-chunk flag, so one
    /// file can arrive over several calls.
    /// </summary>
    [OperationContract]
    bool StoreRepositoryFile(String fileName, bool firstDataChunk, byte[] data, Int32 dataLength, RepositoryFileType fileType);

    [OperationContract]
    bool CheckOutOverrideFile(String fileName, String userName, String description, RepositoryFileType fileType);

  }
}
