/*
 * Callback signature taking a user action, a before-screenshot bitmap and a flag named for taking
 * an after screenshot.
 */
using System.Drawing;
namespace Cyvovel.UniversalDocumenter.UALogger{
    internal delegate void FinalizeUserActionDelegate(AbstractUserAction userAction, Bitmap beforeScreenshot, bool takeAfterScreenshot);
}
