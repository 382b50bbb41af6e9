using ZenbeFen.FdiDtm.Core;
using Fdi.Ui;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using System;
using System.Windows;

namespace ZenbeFen.FdiDtm.UserInterface
{
    /// <summary>
    /// View model that displays a dynamic device function as a dialog via the IEddDialog interface
    /// </summary>   

    [DtmUserInterfaceFunction(2000)]
    [DtmUserInterfaceFunction(2001)]
    [DtmUserInterfaceFunction(2002)]
    [DtmUserInterfaceFunction(2003)]
    [DtmUserInterfaceFunction(2004)]
    [DtmUserInterfaceFunction(2005)]
    [DtmUserInterfaceFunction(2006)]
    [DtmUserInterfaceFunction(2007)]
    [DtmUserInterfaceFunction(2008)]
    [DtmUserInterfaceFunction(2009)]
    [DtmUserInterfaceFunction(2010)]
    [DtmUserInterfaceFunction(2011)]
    [DtmUserInterfaceFunction(2012)]
    [DtmUserInterfaceFunction(2013)]
    [DtmUserInterfaceFunction(2014)]
    [DtmUserInterfaceFunction(2015)]
    [DtmUserInterfaceFunction(2016)]
    [DtmUserInterfaceFunction(2017)]
    [DtmUserInterfaceFunction(2018)]
    [DtmUserInterfaceFunction(2019)]
    [DtmUserInterfaceFunction(2020)]
    [DtmUserInterfaceFunction(2021)]
    [DtmUserInterfaceFunction(2022)]
    [DtmUserInterfaceFunction(2023)]
    [DtmUserInterfaceFunction(2024)]
    [DtmUserInterfaceFunction(2025)]
    [DtmUserInterfaceFunction(2026)]
    [DtmUserInterfaceFunction(2027)]
    [DtmUserInterfaceFunction(2028)]
    [DtmUserInterfaceFunction(2029)]
    [DtmUserInterfaceFunction(2030)]
    [DtmUserInterfaceFunction(2031)]
    [DtmUserInterfaceFunction(2032)]
    [DtmUserInterfaceFunction(2033)]
    [DtmUserInterfaceFunction(2034)]
    [DtmUserInterfaceFunction(2035)]
    [DtmUserInterfaceFunction(2036)]
    [DtmUserInterfaceFunction(2037)]
    [DtmUserInterfaceFunction(2038)]
    [DtmUserInterfaceFunction(2039)]
    [DtmUserInterfaceFunction(2040)]
    [DtmUserInterfaceFunction(2041)]
    [DtmUserInterfaceFunction(2042)]
    [DtmUserInterfaceFunction(2043)]
    [DtmUserInterfaceFunction(2044)]
    [DtmUserInterfaceFunction(2045)]
    [DtmUserInterfaceFunction(2046)]
    [DtmUserInterfaceFunction(2047)]
    [DtmUserInterfaceFunction(2048)]
    [DtmUserInterfaceFunction(2049)]
    [DtmUserInterfaceFunction(2050)]
    [DtmUserInterfaceFunction(2051)]
    [DtmUserInterfaceFunction(2052)]
    [DtmUserInterfaceFunction(2053)]
    [DtmUserInterfaceFunction(2054)]
    [DtmUserInterfaceFunction(2055)]
    [DtmUserInterfaceFunction(2056)]
    [DtmUserInterfaceFunction(2057)]
    [DtmUserInterfaceFunction(2058)]
    [DtmUserInterfaceFunction(2059)]
    [DtmUserInterfaceFunction(2060)]
    [DtmUserInterfaceFunction(2061)]
    [DtmUserInterfaceFunction(2062)]
    [DtmUserInterfaceFunction(2063)]
    [DtmUserInterfaceFunction(2064)]
    [DtmUserInterfaceFunction(2065)]
    [DtmUserInterfaceFunction(2066)]
    [DtmUserInterfaceFunction(2067)]
    [DtmUserInterfaceFunction(2068)]
    [DtmUserInterfaceFunction(2069)]
    [DtmUserInterfaceFunction(2070)]
    [DtmUserInterfaceFunction(2071)]
    [DtmUserInterfaceFunction(2072)]
    [DtmUserInterfaceFunction(2073)]
    [DtmUserInterfaceFunction(2074)]
    [DtmUserInterfaceFunction(2075)]
    [DtmUserInterfaceFunction(2076)]
    [DtmUserInterfaceFunction(2077)]
    [DtmUserInterfaceFunction(2078)]
    [DtmUserInterfaceFunction(2079)]
    [DtmUserInterfaceFunction(2080)]
    [DtmUserInterfaceFunction(2081)]
    [DtmUserInterfaceFunction(2082)]
    [DtmUserInterfaceFunction(2083)]
    [DtmUserInterfaceFunction(2084)]
    [DtmUserInterfaceFunction(2085)]
    [DtmUserInterfaceFunction(2086)]
    [DtmUserInterfaceFunction(2087)]
    [DtmUserInterfaceFunction(2088)]
    [DtmUserInterfaceFunction(2089)]
    [DtmUserInterfaceFunction(2090)]
    [DtmUserInterfaceFunction(2091)]
    [DtmUserInterfaceFunction(2092)]
    [DtmUserInterfaceFunction(2093)]
    [DtmUserInterfaceFunction(2094)]
    [DtmUserInterfaceFunction(2095)]
    [DtmUserInterfaceFunction(2096)]
    [DtmUserInterfaceFunction(2097)]
    [DtmUserInterfaceFunction(2098)]
    [DtmUserInterfaceFunction(2099)]
    [DtmUserInterfaceFunction(2100)]
    [DtmUserInterfaceFunctionControl(Fdt.Deployment.UiControlType.Dialog)]
    public sealed class DtmDynamicFunctionDialogViewModel : DtmDynamicFunctionViewModel, IEddDialog
    {
        
        /// <summary>
        /// Displays the given content as dialog and keeps the continuation
        /// </summary>        
        public new void ShowDialog(FrameworkElement content, bool showOkApplyCancel, Action continuation)
        {
            // keep the given continuation
            UiEngineContinuation = continuation;

            // display the parameter widgets
            SetProperty(() => DynamicControl, content);
        }
    }
}
