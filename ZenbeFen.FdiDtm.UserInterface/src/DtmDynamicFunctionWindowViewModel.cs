/*
 * Registers one window-type view model for a block of user interface function ids and implements
 * IEddWindow by placing the content it is given into DynamicControl. The view model takes its
 * behaviour from DtmDynamicFunctionViewModel, and this class adds only the registration attributes
 * and the Show method. So any function id listed here opens in a window whose body is whatever
 * element the caller hands to Show.
 */
using Fdi.Ui;
using System.Windows;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace ZenbeFen.FdiDtm.UserInterface
{
    // Each attribute ties one function id to this class, covering 1000 through 1100 inclusive,
    // which is 101 ids in all. The range has no shorthand, so a new id needs its own attribute
    // line. The final attribute marks the control type as a window, so every listed id is served
    // by this one window view model rather than by a separate class per id.
    [DtmUserInterfaceFunction(1000)]
    [DtmUserInterfaceFunction(1001)]
    [DtmUserInterfaceFunction(1002)]
    [DtmUserInterfaceFunction(1003)]
    [DtmUserInterfaceFunction(1004)]
    [DtmUserInterfaceFunction(1005)]
    [DtmUserInterfaceFunction(1006)]
    [DtmUserInterfaceFunction(1007)]
    [DtmUserInterfaceFunction(1008)]
    [DtmUserInterfaceFunction(1009)]
    [DtmUserInterfaceFunction(1010)]
    [DtmUserInterfaceFunction(1011)]
    [DtmUserInterfaceFunction(1012)]
    [DtmUserInterfaceFunction(1013)]
    [DtmUserInterfaceFunction(1014)]
    [DtmUserInterfaceFunction(1015)]
    [DtmUserInterfaceFunction(1016)]
    [DtmUserInterfaceFunction(1017)]
    [DtmUserInterfaceFunction(1018)]
    [DtmUserInterfaceFunction(1019)]
    [DtmUserInterfaceFunction(1020)]
    [DtmUserInterfaceFunction(1021)]
    [DtmUserInterfaceFunction(1022)]
    [DtmUserInterfaceFunction(1023)]
    [DtmUserInterfaceFunction(1024)]
    [DtmUserInterfaceFunction(1025)]
    [DtmUserInterfaceFunction(1026)]
    [DtmUserInterfaceFunction(1027)]
    [DtmUserInterfaceFunction(1028)]
    [DtmUserInterfaceFunction(1029)]
    [DtmUserInterfaceFunction(1030)]
    [DtmUserInterfaceFunction(1031)]
    [DtmUserInterfaceFunction(1032)]
    [DtmUserInterfaceFunction(1033)]
    [DtmUserInterfaceFunction(1034)]
    [DtmUserInterfaceFunction(1035)]
    [DtmUserInterfaceFunction(1036)]
    [DtmUserInterfaceFunction(1037)]
    [DtmUserInterfaceFunction(1038)]
    [DtmUserInterfaceFunction(1039)]
    [DtmUserInterfaceFunction(1040)]
    [DtmUserInterfaceFunction(1041)]
    [DtmUserInterfaceFunction(1042)]
    [DtmUserInterfaceFunction(1043)]
    [DtmUserInterfaceFunction(1044)]
    [DtmUserInterfaceFunction(1045)]
    [DtmUserInterfaceFunction(1046)]
    [DtmUserInterfaceFunction(1047)]
    [DtmUserInterfaceFunction(1048)]
    [DtmUserInterfaceFunction(1049)]
    [DtmUserInterfaceFunction(1050)]
    [DtmUserInterfaceFunction(1051)]
    [DtmUserInterfaceFunction(1052)]
    [DtmUserInterfaceFunction(1053)]
    [DtmUserInterfaceFunction(1054)]
    [DtmUserInterfaceFunction(1055)]
    [DtmUserInterfaceFunction(1056)]
    [DtmUserInterfaceFunction(1057)]
    [DtmUserInterfaceFunction(1058)]
    [DtmUserInterfaceFunction(1059)]
    [DtmUserInterfaceFunction(1060)]
    [DtmUserInterfaceFunction(1061)]
    [DtmUserInterfaceFunction(1062)]
    [DtmUserInterfaceFunction(1063)]
    [DtmUserInterfaceFunction(1064)]
    [DtmUserInterfaceFunction(1065)]
    [DtmUserInterfaceFunction(1066)]
    [DtmUserInterfaceFunction(1067)]
    [DtmUserInterfaceFunction(1068)]
    [DtmUserInterfaceFunction(1069)]
    [DtmUserInterfaceFunction(1070)]
    [DtmUserInterfaceFunction(1071)]
    [DtmUserInterfaceFunction(1072)]
    [DtmUserInterfaceFunction(1073)]
    [DtmUserInterfaceFunction(1074)]
    [DtmUserInterfaceFunction(1075)]
    [DtmUserInterfaceFunction(1076)]
    [DtmUserInterfaceFunction(1077)]
    [DtmUserInterfaceFunction(1078)]
    [DtmUserInterfaceFunction(1079)]
    [DtmUserInterfaceFunction(1080)]
    [DtmUserInterfaceFunction(1081)]
    [DtmUserInterfaceFunction(1082)]
    [DtmUserInterfaceFunction(1083)]
    [DtmUserInterfaceFunction(1084)]
    [DtmUserInterfaceFunction(1085)]
    [DtmUserInterfaceFunction(1086)]
    [DtmUserInterfaceFunction(1087)]
    [DtmUserInterfaceFunction(1088)]
    [DtmUserInterfaceFunction(1089)]
    [DtmUserInterfaceFunction(1090)]
    [DtmUserInterfaceFunction(1091)]
    [DtmUserInterfaceFunction(1092)]
    [DtmUserInterfaceFunction(1093)]
    [DtmUserInterfaceFunction(1094)]
    [DtmUserInterfaceFunction(1095)]
    [DtmUserInterfaceFunction(1096)]
    [DtmUserInterfaceFunction(1097)]
    [DtmUserInterfaceFunction(1098)]
    [DtmUserInterfaceFunction(1099)]
    [DtmUserInterfaceFunction(1100)]
    [DtmUserInterfaceFunctionControl(UiControlType.Window)]
    public sealed class DtmDynamicFunctionWindowViewModel : DtmDynamicFunctionViewModel, IEddWindow
    {
        // Show is the IEddWindow entry point. Its only effect is to replace DynamicControl with
        // the given element, so calling it again swaps in the new content and drops the previous
        // one.
        public void Show(FrameworkElement content, bool showOkApplyCancel)
        {
            // The lambda names DynamicControl as an expression rather than a string, so the
            // compiler checks the property name and a rename keeps this call in step.
            this.SetProperty(() => DynamicControl, content);
        }
    }
}
