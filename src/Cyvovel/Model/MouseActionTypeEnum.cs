using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5476")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="mouseActionTypeEnum")]
    [System.Xml.Serialization.XmlRootAttribute("mouseActionTypeEnum", Namespace="", IsNullable=false)]
    public enum MouseActionTypeEnum {
        
        LeftButtonDown,
        
        LeftButtonUp,
        
        LeftClick,
        
        RightButtonDown,
        
        RightButtonUp,
        
        RightClick,
        
        DoubleClick,
        
        Drag,
        
        Drop,
        
        RightDrag,
        
        RightDrop,
        
        DragAndDrop,
    }
}
