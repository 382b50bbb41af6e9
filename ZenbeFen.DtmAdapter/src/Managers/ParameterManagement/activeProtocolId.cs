/*
 * Declares an empty internal class with no members.
 */
namespace ZenbeFen.DtmAdapter.Managers.ParameterManagement
{
  internal class activeProtocolId
  {
  }
}
