/*
 * Keeps one highlight window per script field in a single shared instance. A window is created on
 * the first request for its field and is either shown at once or, while rendering is suspended,
 * held with its rectangle until resumeRendering shows it. A window whose rectangle lies wholly
 * inside the player's current form is not shown. ClearHighlights disposes every window and ends
 * any suspension. All state lives in the two dictionaries and the flag, and no code here locks
 * them.
 */
using WeltaRa.Data.Enums;
using Cyvovel.Player.Gui;
using NLog;
using TelraVan.Player.PlayableScript;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Cyvovel.Player.SapGui {
    public class HighlightsHandler {
        private static Logger logger = LogManager.GetCurrentClassLogger();
	    private static HighlightsHandler instance = new HighlightsHandler();
	    private bool suspendRender = false;
	    /// <summary>
	    /// Keyed by field. A window waiting to be shown sits here and in suspenedFormsDic at the
	    /// same time.
	    /// </summary>
	    private Dictionary<PlayableScriptFieldDescriptor, HighlightForm> formsDic = new Dictionary<PlayableScriptFieldDescriptor, HighlightForm>();
	    private Dictionary<HighlightForm, Rectangle> suspenedFormsDic = new Dictionary<HighlightForm, Rectangle>();

	    private HighlightsHandler() { }

	    public static HighlightsHandler getInstance(){
			return instance;
		}

		/// <summary>
		/// A field already present is ignored, so a second call with other coordinates or another
		/// style neither moves nor restyles its window. Failures are logged rather than thrown.
		/// </summary>
		public void highlightField(Action<PlayableScriptFieldDescriptor, bool> setFocusToFieldDelegate, PlayableScriptFieldDescriptor field, Rectangle coordinates, HighlightStyle style) {
			try {
				if (!formsDic.ContainsKey(field)) {
					HighlightForm highlightForm = new HighlightForm(setFocusToFieldDelegate);
					formsDic.Add(field, highlightForm);
					highlightForm.init(field, style);
					highlightForm.load(coordinates);
					
					if (!suspendRender) {
						renderForm(highlightForm, coordinates);
					}
					else {
						suspenedFormsDic.Add(highlightForm, coordinates);
					}
				}
			} catch (Exception e) {
				logger.ErrorException("error while highlighting field", e);
			}
		}

		private void renderForm(HighlightForm highlightForm, Rectangle coordinates){
			if (!isHighlightBehindPlayer(coordinates)){
				highlightForm.Show();
			}
		}

		public void ClearHighlights() {
			try {
			    foreach (HighlightForm f in formsDic.Values){
			        safeDispose(f);
			    }
			    formsDic.Clear();

			    // Suspended windows are also in formsDic and were disposed by the loop above, so
			    // the IsDisposed check in safeDispose skips them on this pass.
			    foreach (HighlightForm f in suspenedFormsDic.Keys)
			    {
			        safeDispose(f);
			    }
			    suspenedFormsDic.Clear();


                suspendRender = false;
			}
			catch (Exception e) {
				logger.ErrorException("error while clearing highlights", e);
			}
		}

		public void suspendRendering() {
			suspendRender = true;
		}

		public void resumeRendering() {
			try {
                foreach (HighlightForm highlightForm in suspenedFormsDic.Keys){
                    Rectangle coordinates = suspenedFormsDic[highlightForm];
                    renderForm(highlightForm, coordinates);
                }
                suspenedFormsDic.Clear();
			}
			catch (Exception e) {
				logger.ErrorException("error while resume rendering in highlights-handler", e);
			}
			finally{
			    // Runs even when showing a window throws, so rendering is never left suspended
			    // after this call.
			    suspendRender = false;
			}
		}

		private void safeDispose(HighlightForm f){
			try {
				if (f != null && !f.IsDisposed) {
					f.Dispose();
				}
			}
			catch (Exception e) {
				logger.ErrorException("error while disposing form", e);
			}
		}

		private bool isHighlightBehindPlayer(Rectangle coordinates){
			bool isHighlightBehindPlayer = false;

			Form currentForm = PlayerNavigator.GetInstance().CurrentForm;
			if (currentForm != null) {
	            // Example: a player at Left 100 with Width 400 spans 100 to 500. A highlight at
	            // Left 150 with Width 50 ends at 200, so it counts as behind. Edges that touch the
	            // player's edges still count as inside.
	            bool horizontalIsBehind = (coordinates.Left >= currentForm.Left) && (!((coordinates.Left + coordinates.Width) > (currentForm.Left + currentForm.Width)));
	            bool verticalIsBehind = (coordinates.Top >= currentForm.Top) && (!((coordinates.Top + coordinates.Height) > (currentForm.Top + currentForm.Height)));	       
	            if (horizontalIsBehind && verticalIsBehind){
	                isHighlightBehindPlayer = true;
	            }
            }
            return isHighlightBehindPlayer;
		}
	}
}
