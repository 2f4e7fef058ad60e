/*
 * Plain mutable holder, implementing IGuiInitializerContext, for the settings a GUI launch starts
 * with: identifiers, how and in which mode it was launched, side-log location, start time and
 * recording choices. ToString reports only launch mode, launch source and uid, each enum by its
 * name.
 */
using WeltaRa.Api.Ifc;
using WeltaRa.Data.Enums;
using System;

namespace WeltaRa.Api.Impl {
	public class GuiInitializerContext : IGuiInitializerContext {
		public String Uid { get; set; }
		public String NextUid { get; set; }
		public LaunchBy LaunchBy { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public String SideLogPath { get; set; }
		public IMyTestInitContext MyTestContext { get; set; }
		public String SideLogId { get; set; }
		public DateTime StartTime { get; set; }
		public bool IsSeamless { get; set; }
		public bool IsUdRecordingSelected { get; set; }
		public bool IsErpRecordingSelected { get; set; }
		public bool IsWebRecordingSelected { get; set; }

		public override String ToString() {
			return "launchMode = " + LaunchMode + ", launchBy = " + LaunchBy + ", uid = " + Uid;
		}
	}
}
