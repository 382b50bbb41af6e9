/*
 * An immutable carrier for the region fields the web browser control needs: currency native name
 * and symbol, native name, name, metric flag and geo id. Html5UipInitializer.Init copies them once
 * from a RegionInfo, and afterwards they are only read through getter methods. Because nullable
 * checks are disabled, null strings are stored as given.
 */
#nullable disable

namespace Fdi.Ui.DefaultUipManager.Web
{
    public class RegionInfoDto
    {
        private string _currencyNativeName;
        private string _currencySymbol;
        private string _nativeName;
        private string _name;
        private bool _isMetric;
        private int _geoId;

        public RegionInfoDto(string currencyNativeName, string currencySymbol, string nativeName, string name, bool isMetric, int geoId)
        {
            this._currencyNativeName = currencyNativeName;
            this._currencySymbol = currencySymbol;
            this._nativeName = nativeName;
            this._name = name;
            this._isMetric = isMetric;
            this._geoId = geoId;
        }

        public string GetCurrencyNativeName()
        {
            return this._currencyNativeName;
        }

        public string GetCurrencySymbol()
        {
            return this._currencySymbol;
        }

        public string GetNativeName()
        {
            return this._nativeName;
        }

        public string GetName()
        {
            return this._name;
        }

        public bool GetIsMetric()
        {
            return this._isMetric;
        }

        public int GetGeoId()
        {
            return this._geoId;
        }
    }
}
