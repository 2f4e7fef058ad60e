/*
 * Signature returning a list of user action groups, given a list of windows passed as a blacklist.
 */
using WeltaRa.Utils.win;
using System.Collections.Generic;
namespace Cyvovel.UniversalDocumenter.UALogger{
    public delegate List<UserActionsGroup> GetActionsGroupsDelegate(IList<WindowInfo> windowsBlackList);
}
