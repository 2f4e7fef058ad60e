/*
 * Callback signature taking a previous user action and a bitmap passed as the after screenshot.
 */
using System.Drawing;
namespace Cyvovel.UniversalDocumenter.UALogger{
    internal delegate void FinalizePrevUserActionDelegate(AbstractUserAction prevUserAction, Bitmap afterScreenshot);
}
