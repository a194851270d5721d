namespace Dravevio.LogicController.Gui.Properties {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die ERRORTEXT.RESX-Datei und führen Sie ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ErrorText {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Initialisiert eine neue Instanz der ErrorText-Klasse.
        /// </summary>
        internal ErrorText() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dravevio.LogicController.Gui.Properties.ErrorText", typeof(ErrorText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Allowed datatype restrictions ähnelt.
        /// </summary>
        public static string AllowedDatatypeRestrictions {
            get {
                return ResourceManager.GetString("AllowedDatatypeRestrictions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Existing datatype restrictions will be broken as another but compatible datatype was used to link to this function block output. Value: {0}. ähnelt.
        /// </summary>
        public static string AllowedDatatypeRestrictionsWillBeBroken {
            get {
                return ResourceManager.GetString("AllowedDatatypeRestrictionsWillBeBroken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Allowed elements per worksheet reached ähnelt.
        /// </summary>
        public static string AllowedElementsPerWorksheetReached {
            get {
                return ResourceManager.GetString("AllowedElementsPerWorksheetReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Allowed external elements reached ähnelt.
        /// </summary>
        public static string AllowedExternalElementsReached {
            get {
                return ResourceManager.GetString("AllowedExternalElementsReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Allowed web elements reached ähnelt.
        /// </summary>
        public static string AllowedWebElementsReached {
            get {
                return ResourceManager.GetString("AllowedWebElementsReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die At least one gui-out element required in composite function system blocks. ähnelt.
        /// </summary>
        public static string AtLeastOneGuiOutRequiredInCompositeBlocks {
            get {
                return ResourceManager.GetString("AtLeastOneGuiOutRequiredInCompositeBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die At least one normal or gui element required ähnelt.
        /// </summary>
        public static string AtLeastOneNormalElementRequired {
            get {
                return ResourceManager.GetString("AtLeastOneNormalElementRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot export a protected composite function block as an unprotected function block. ähnelt.
        /// </summary>
        public static string CannotExportProtectedCompositeFunctionBlockAsUnprotected {
            get {
                return ResourceManager.GetString("CannotExportProtectedCompositeFunctionBlockAsUnprotected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A composite function block with the specified name already exists. ähnelt.
        /// </summary>
        public static string CfbNameNotUnique {
            get {
                return ResourceManager.GetString("CfbNameNotUnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A composite function block with the same id already exists. ähnelt.
        /// </summary>
        public static string CompositeFunctionBlockWithSameIdAlreadyExists {
            get {
                return ResourceManager.GetString("CompositeFunctionBlockWithSameIdAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The connected com-object has a main-type assigned but the linked datapoint types are of a different main-type. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultDifferentMainTypeAssignedToComObject {
            get {
                return ResourceManager.GetString("DatapointTypeFaultDifferentMainTypeAssignedToComObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The datapoint type chain includes compatible datapoint types which are of a different main type than the assigned main type of the connected com-object. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultDifferentMainTypesDetecedInChain {
            get {
                return ResourceManager.GetString("DatapointTypeFaultDifferentMainTypesDetecedInChain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The connected com-obect has a main-type and a sub-type assigned but the linked datapoint types are of a different sub-type. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultDifferentSubTypeAssignedToComObject {
            get {
                return ResourceManager.GetString("DatapointTypeFaultDifferentSubTypeAssignedToComObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The datapoint type chain includes compatible datapoint types which are of a different sub type than the assigned main type of the connected com-object. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultDifferentSubTypesDetecedInChain {
            get {
                return ResourceManager.GetString("DatapointTypeFaultDifferentSubTypesDetecedInChain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The connected com-object has a main- and a sub-type assigned. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultMainAndSubtypeAssignedToComObject {
            get {
                return ResourceManager.GetString("DatapointTypeFaultMainAndSubtypeAssignedToComObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die One or more datapoint types are connected to a com-obect which has multiple main types and sub types assigned. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultMultipleMainAndSubtypesAssignedToComObject {
            get {
                return ResourceManager.GetString("DatapointTypeFaultMultipleMainAndSubtypesAssignedToComObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die One or more datapoint types are connected to a com-obect which has multiple main types assigned. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultMultipleMainTypesAssignedToComObject {
            get {
                return ResourceManager.GetString("DatapointTypeFaultMultipleMainTypesAssignedToComObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die One or more datapoint types are connected to a com-obect which has multiple sub-main types assigned. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultMultipleSubTypesAssignedToComObject {
            get {
                return ResourceManager.GetString("DatapointTypeFaultMultipleSubTypesAssignedToComObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ok ähnelt.
        /// </summary>
        public static string DatapointTypeFaultOk {
            get {
                return ResourceManager.GetString("DatapointTypeFaultOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The connected com-obect has a sub-type assigned but the linked datapoint type does not specify a sub-type. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultSubTypeOnlyAssignedOnComObject {
            get {
                return ResourceManager.GetString("DatapointTypeFaultSubTypeOnlyAssignedOnComObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The datapoint type chain includes compatible datapoint types which are of a different main types. ähnelt.
        /// </summary>
        public static string DatapointTypeFaultSubTypesOfDifferentMainTypes {
            get {
                return ResourceManager.GetString("DatapointTypeFaultSubTypesOfDifferentMainTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gui elements must have unique indices ähnelt.
        /// </summary>
        public static string DuplicateGuiInIndices {
            get {
                return ResourceManager.GetString("DuplicateGuiInIndices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gui elements must have unique long descriptions. ähnelt.
        /// </summary>
        public static string DuplicateGuiInLongDescriptions {
            get {
                return ResourceManager.GetString("DuplicateGuiInLongDescriptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gui elements must have unique short descriptions ähnelt.
        /// </summary>
        public static string DuplicateGuiInShortDescriptions {
            get {
                return ResourceManager.GetString("DuplicateGuiInShortDescriptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gui-out elements must have unique indices ähnelt.
        /// </summary>
        public static string DuplicateGuiOutIndices {
            get {
                return ResourceManager.GetString("DuplicateGuiOutIndices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gui-out elements must have unique long descriptions. ähnelt.
        /// </summary>
        public static string DuplicateGuiOutLongDescriptions {
            get {
                return ResourceManager.GetString("DuplicateGuiOutLongDescriptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gui-out elements must have unique short descriptions ähnelt.
        /// </summary>
        public static string DuplicateGuiOutShortDescriptions {
            get {
                return ResourceManager.GetString("DuplicateGuiOutShortDescriptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Functions with unlinked inputs are not allowed in function system blocks. ähnelt.
        /// </summary>
        public static string ElementsWithUnlinkedInsNotAllowedInCompositeBlocks {
            get {
                return ResourceManager.GetString("ElementsWithUnlinkedInsNotAllowedInCompositeBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Functions with unlinked outputs are not allowed in function system blocks. ähnelt.
        /// </summary>
        public static string ElementsWithUnlinkedOutsNotAllowedInCompositeBlocks {
            get {
                return ResourceManager.GetString("ElementsWithUnlinkedOutsNotAllowedInCompositeBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value &apos;{0}&apos; is out of range. Must be in range of {1} to {2} ähnelt.
        /// </summary>
        public static string EnumOutOfRange {
            get {
                return ResourceManager.GetString("EnumOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The retried get address function resulted in the same address. You may cancel the logic generation and adjust the addresses. Otherwise a new detection of unused adresses is run every time the logic generation is retried. ähnelt.
        /// </summary>
        public static string GetAddressRetryResultsInSameAddress {
            get {
                return ResourceManager.GetString("GetAddressRetryResultsInSameAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Composite function system blocks with more than 255 com-objects are not supported. ähnelt.
        /// </summary>
        public static string InvalidLayoutWithTooManyComObjects {
            get {
                return ResourceManager.GetString("InvalidLayoutWithTooManyComObjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Composite function system blocks with more than 255 inputs or outputs are not supported. ähnelt.
        /// </summary>
        public static string InvalidLayoutWithTooManyWebInOuts {
            get {
                return ResourceManager.GetString("InvalidLayoutWithTooManyWebInOuts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid layout xml data ähnelt.
        /// </summary>
        public static string InvalidLayoutXmlData {
            get {
                return ResourceManager.GetString("InvalidLayoutXmlData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid layout xml version ähnelt.
        /// </summary>
        public static string InvalidLayoutXmlVersion {
            get {
                return ResourceManager.GetString("InvalidLayoutXmlVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid or corrupted composite function system block data (.fcf file) ähnelt.
        /// </summary>
        public static string InvalidOrCorruptedCompositeFunctionBlockData {
            get {
                return ResourceManager.GetString("InvalidOrCorruptedCompositeFunctionBlockData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Knx elements are not allowed in function system blocks ähnelt.
        /// </summary>
        public static string KnxElementsNotAllowedInCompositeBlocks {
            get {
                return ResourceManager.GetString("KnxElementsNotAllowedInCompositeBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Link input element failed. Link is already linked. ähnelt.
        /// </summary>
        public static string LinkingAlreadyLinked {
            get {
                return ResourceManager.GetString("LinkingAlreadyLinked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Input element failed. One of the provided data sub type is not supported by the input element. ähnelt.
        /// </summary>
        public static string LinkingDataTypeNotSupportedByElement {
            get {
                return ResourceManager.GetString("LinkingDataTypeNotSupportedByElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Link input element failed. Data sub types are different. ähnelt.
        /// </summary>
        public static string LinkingDifferentDataSubtype {
            get {
                return ResourceManager.GetString("LinkingDifferentDataSubtype", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Link input element failed. Data types do not match. ähnelt.
        /// </summary>
        public static string LinkingDifferentDataType {
            get {
                return ResourceManager.GetString("LinkingDifferentDataType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Only input and output elements can be linked. ähnelt.
        /// </summary>
        public static string LinkingOnlyInAndOutCanBeLinked {
            get {
                return ResourceManager.GetString("LinkingOnlyInAndOutCanBeLinked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Links to unselected functions are not allowed in function system blocks ähnelt.
        /// </summary>
        public static string LinksToUnselectedElementsNotAllowedInCompositeBlocks {
            get {
                return ResourceManager.GetString("LinksToUnselectedElementsNotAllowedInCompositeBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Schema markers are not supported in function system blocks ähnelt.
        /// </summary>
        public static string MarkerElementsNotAllowedInCompositeBlocks {
            get {
                return ResourceManager.GetString("MarkerElementsNotAllowedInCompositeBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Minimum time between telegrams must be in range of {0} to {1} ähnelt.
        /// </summary>
        public static string MinimumTimeBetweenTelegramsRangeFault {
            get {
                return ResourceManager.GetString("MinimumTimeBetweenTelegramsRangeFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value must not be empty ähnelt.
        /// </summary>
        public static string NameIsEmpty {
            get {
                return ResourceManager.GetString("NameIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value must be unique ähnelt.
        /// </summary>
        public static string NameMustBeUnique {
            get {
                return ResourceManager.GetString("NameMustBeUnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No help available for current selection. ähnelt.
        /// </summary>
        public static string NoHelpForCurrentSelection {
            get {
                return ResourceManager.GetString("NoHelpForCurrentSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Linking failed. Types cannot be linked directly. ähnelt.
        /// </summary>
        public static string TypesCannotBeLinkedDirectly {
            get {
                return ResourceManager.GetString("TypesCannotBeLinkedDirectly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value must not be empty ähnelt.
        /// </summary>
        public static string ValueIsEmpty {
            get {
                return ResourceManager.GetString("ValueIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value must be numeric ähnelt.
        /// </summary>
        public static string ValueMustBeNumeric {
            get {
                return ResourceManager.GetString("ValueMustBeNumeric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value must not be empty ähnelt.
        /// </summary>
        public static string ValueMustNotBeEmpty {
            get {
                return ResourceManager.GetString("ValueMustNotBeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Version is invalid, format should be x.y ähnelt.
        /// </summary>
        public static string VersionIsInvalid {
            get {
                return ResourceManager.GetString("VersionIsInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wait time before sending must be in range of {0} to {1} ähnelt.
        /// </summary>
        public static string WaitTimeBeforeSendingRangeFault {
            get {
                return ResourceManager.GetString("WaitTimeBeforeSendingRangeFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Webbrowser elements are not allowed in function system blocks ähnelt.
        /// </summary>
        public static string WebElementsNotAllowedInCompositeBlocks {
            get {
                return ResourceManager.GetString("WebElementsNotAllowedInCompositeBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value must be between {0} and {1} ähnelt.
        /// </summary>
        public static string ZoomOutOfRange {
            get {
                return ResourceManager.GetString("ZoomOutOfRange", resourceCulture);
            }
        }
    }
}
