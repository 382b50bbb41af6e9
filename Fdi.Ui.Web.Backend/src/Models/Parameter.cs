/*
 * Id, name and value of a parameter, all held as strings.
 */
namespace Fdi.Ui.Web.Backend.Models
{
    public class Parameter
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
