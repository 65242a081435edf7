/*
 * Holds the fixed identifiers used by the testing code: one app GUID, seven control GUIDs, and two
 * artifact-type codes.
 */
namespace Solvalix.Gemini.Testing
{
    internal static class Constants
    {
        #region Apps

        public const string AppId = "D074E9B2-4F1D-46D6-B594-192A562AB38A";

        #endregion Apps

        #region Controls

        /// <summary>
        /// The control identifiers are kept as GUID-formatted strings rather than Guid values.
        /// </summary>
        public const string CaseStepControlId = "ACE2F8B3-C724-444F-9B72-B8B2137DDA16";
        public const string LinkToItemControlId = "617F1435-C0AA-48E6-B6A9-2C1F756E02A6";
        public const string LinkToCaseControlId = "598B4999-4C31-427D-9BBC-C84AD954E55A";
        public const string PlayerControlId = "EFEE5D50-7DF6-49C3-9D69-E7EFC1AFEF72";
        public const string CaseHistoryControlId = "AC93C4F9-B512-4A3D-8B37-BC3D5F83429D";
        public const string CasePlansControlId = "15627A0F-5AD2-4D35-BF24-60D678F59354";
        public const string PlanItemsControlId = "D8DECEB7-BA6D-4A3F-A4A7-C79A5A5585BA";

        #region Artifact Types

        /// <summary>
        /// Upper-case codes that tell plan artifacts apart from case artifacts.
        /// </summary>
        public const string PlanType = "PLAN";
        public const string CaseType = "CASE";
        
        #endregion Artifact Types

        #endregion Controls
    }
}
