/*
 * An immutable carrier for a culture's native name, name and LCID, passed to the web browser
 * control. The values are copied once in the constructor and read back only through getter
 * methods.
 */
#nullable disable

namespace Fdi.Ui.DefaultUipManager.Web
{
    public class CultureInfoDto
    {
        private string _nativeName;
        private string _name;
        private int _lcid;

        public CultureInfoDto(string nativeName, string name, int lcid)
        {
            this._nativeName = nativeName;
            this._name = name;
            this._lcid = lcid;
        }

        public string GetNativeName()
        {
            return this._nativeName;
        }

        public string GetName()
        {
            return this._name;
        }

        public int GetLCID()
        {
            return this._lcid;
        }
    }
}
