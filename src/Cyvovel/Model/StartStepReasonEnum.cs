using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5476")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="startStepReasonEnum")]
    [System.Xml.Serialization.XmlRootAttribute("startStepReasonEnum", Namespace="", IsNullable=false)]
    public enum StartStepReasonEnum {
        
        NEW_PROCESS_NAME,
        
        SCREEN_HAS_CHANGED,
        
        MAX_NUMBER_OF_ACTIONS_IN_STEP,
        
        PREV_ACTION_WAS_FILTERED,
    }
}
