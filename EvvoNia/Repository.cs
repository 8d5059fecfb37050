/*
 * Defines enums shared by repository code: file types, file lock states, system run status and
 * requested lock-state changes.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace EvvoNia
{
  public enum RepositoryFileType
  {
    CFG,
    TMP,
    NONE
  }

  public enum RepositoryFileState
  {
    RELEASED,
    LOCKED,
    NOT_EXIST
  }

  public enum SYSTEMSTATUS
  {
    STARTED,
    STOPPED
  }

  public enum RepositoryFileStateRequest
  {
    LOCK,
    RELEASE,
    REVERT,
    FORCEREVERT
  }

}
