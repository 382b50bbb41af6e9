/*
 * Fills a UipObject from a Uip row. The overload without a target creates a new object and
 * delegates to the in-place overload. Style text goes through a case-insensitive enum parse, and
 * both version columns go through Version.Parse, which throws on null or malformed text.
 */
using System;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class UipMapper
    {
        public static UipObject MapToDto(this Uip.Columns entity)
        {
            var dto = new UipObject();
            entity.MapToDto(dto);

            return dto;
        }

        /// <summary>
        /// Fills an existing object in place. A null Restricted column means not restricted, and
        /// RestrictedValue is then default(DateTime).
        /// </summary>
        public static void MapToDto(this Uip.Columns entity, UipObject dto)
        {
            dto.Id = entity.Id;
            dto.IsRestricted = entity.Restricted != null;
            dto.RestrictedValue = entity.Restricted ?? default(DateTime);
            // Id and the restriction fields are already written when a parse below throws, so an
            // object passed in can be left partly updated.
            dto.Style = ParseUipStyle(entity.UipStyle);
            dto.Version = Version.Parse(entity.UipVersion);
            dto.UipGuid = entity.UipGuid;
            dto.FdiTechVersion = Version.Parse(entity.FdiTechVersion);
            dto.Information = entity.Information;
        }

        private static FdiDtm.Common.UipStyle ParseUipStyle(string uipStyle)
        {
            // The true argument makes the match ignore case; text matching no member, or null,
            // ends in an ArgumentException.
            if (!Enum.TryParse(uipStyle, true, out FdiDtm.Common.UipStyle uipStyleResult))
            {
                throw new ArgumentException($"Unable to parse '{uipStyle}'");
            }

            return uipStyleResult;
        }
    }
}
