/*
 * Builds the list of RPC-to-appearance-asset mappings that the graphic-representation view can
 * offer. GetAllRPCGeometries first reads appearance asset names from the application's libraries
 * and takes the fixed key-to-asset table from UpgradeRpcData. It then drops rows whose key is
 * itself an asset name and has previews loaded for the remaining rows through FamilesBL, together
 * with the view. Finally it keeps only the rows whose target asset name was found. No state is
 * shared between calls, because every call rebuilds both the asset name list and the table.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Provides Base logic for access to all RPC geometries extensions stored in Autodok and Previews of RPCs stored in API
    /// </summary>
    public static class RPWelsavoBL
    {
        /// <summary>
        /// Upgrade All Rpc extensions + Load Preview for all Rpc
        /// </summary>
        public static List<EnvRPCGeometry> GetAllRPCGeometries(Document doc, ModifyGraphRepresentationView _modifyGraphRepresentationView)
        {
            // The asset query runs against doc.Application, so its result depends on the libraries
            // available to the application, not on elements in the document. LibraryName is
            // compared with ==, an exact case-sensitive match. Only the names are kept, so every
            // later step matches rows to assets by string equality alone. If no asset passes both
            // tests, the name list is empty and the method ends up returning an empty list.
            var resultList = new List<EnvRPCGeometry>();

            //get all RPC templates names existing in API
            var geoAssetNames = doc.Application.GetAssets(AssetType.Appearance)
                                                .Where(a => a.Name.StartsWith("AS_") && a.LibraryName == "GwRPCLibrary")
                                                .Select(a => a.Name).ToList();

            //upgrade rpc db with ext by default
            resultList = UpgradeRpcData();

            // A row is removed here only when its RpcId exactly equals one of the collected asset
            // names. In the table as written, no RpcId carries the "AS_" prefix that every
            // collected name has, so this step keeps every row. It only takes effect if a key in
            // the same form as an asset name is added. Where keeps the table order.
            resultList = resultList.Where(a => !geoAssetNames.Contains(a.RpcId)).ToList();

            // Previews are requested for the list after the key filter but before the final name
            // filter. Because of this order, rows whose target asset is absent are still passed in
            // for preview loading and are then dropped from the returned list.
            FamilesBL.GetPreviewsForAllRPCs(doc, resultList, _modifyGraphRepresentationView);

            // The returned list keeps only the mappings whose NewExtensionFullName equals one of the
            // collected asset names.
            var fromNodeApi = resultList.Where(a => geoAssetNames.Contains(a.NewExtensionFullName)).ToList();

            // The result keeps the table's order. Both filters use List.Contains, a linear scan,
            // so the cost grows with the number of table rows times the number of asset names.
            // Duplicate names in the asset list do not change the outcome.
            return fromNodeApi;
        }

        /// <summary>
        /// Returns a newly built list on each call, so callers can filter or change it without
        /// affecting later calls. Each row pairs an RpcId key with the full asset name that
        /// replaces it. A new row only survives GetAllRPCGeometries when its NewExtensionFullName
        /// matches a library appearance name exactly, including prefix and letter case, and that
        /// library's name equals the expected library string. The table is fixed in code, so adding
        /// a mapping means adding a row here.
        /// </summary>
        private static List<EnvRPCGeometry> UpgradeRpcData()
        {
            //make new list with rpc main Id and new extension realname;
            var result = new List<EnvRPCGeometry>()
            {
                #region map previous rpc ext and bases

                new EnvRPCGeometry()
                {
                    // RpcId keys are compared by ordinal string equality, so keys that differ only
                    // in letter case, such as ",AlM" and ",Alm", are separate rows. Several keys
                    // contain non-ASCII characters, so saving this file in a different text
                    // encoding would change those keys. Every NewExtensionFullName must keep the
                    // "AS_" prefix, because only asset names with that prefix are ever collected
                    // for comparison.
                    RpcId = ",Als",
                    NewExtensionFullName = "AS_74dc0b77-6769-4f0e-9f76-c1cc432b4bee",
                },
                new EnvRPCGeometry()
                {
                    RpcId = ",AlM",
                    NewExtensionFullName = "AS_9d89f419-37fa-447b-9cf0-797982ae43e7",
                },
                new EnvRPCGeometry()
                {
                    RpcId = ",Alz",
                    NewExtensionFullName = "AS_a14dd4d2-61b3-40aa-bfd9-6a1e98edb3f3",
                },
                new EnvRPCGeometry()
                {
                    RpcId = ",AlN",
                    NewExtensionFullName = "AS_f4aff201-2ce8-4722-b553-0c946b021aab",
                },
                new EnvRPCGeometry()
                {
                    RpcId = ",Alm",
                    NewExtensionFullName = "AS_f7c1dac7-fd69-4e0b-8c23-be2e48dcdbcc",
                },
                new EnvRPCGeometry()
                {
                    RpcId = ",AlO",
                    NewExtensionFullName = "AS_778a58fb-3086-41fc-9699-4677822235e8",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v92",
                    NewExtensionFullName = "AS_e9ab645d-170a-4b30-a451-437ecc0d2e97",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9l",
                    NewExtensionFullName = "AS_4d98616f-0886-4519-8e42-65f41107f921",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9B",
                    NewExtensionFullName = "AS_a52054c5-e43b-4fdd-8a15-5214b829082b",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9a",
                    NewExtensionFullName = "AS_455f2dd6-97cd-4448-94e7-f658956be3af",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9z",
                    NewExtensionFullName = "AS_663a15b4-1f4e-4831-8609-b5e16401bd27",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9Q",
                    NewExtensionFullName = "AS_984bdab6-ff8c-474b-b5eb-e023329fb48b",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9Z",
                    NewExtensionFullName = "AS_d95dee65-e5d5-40ec-9d72-f08828cee68d",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9P",
                    NewExtensionFullName = "AS_e16c6f83-8f68-453d-bbab-4715ca85f156",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9f",
                    NewExtensionFullName = "AS_96aa0cef-1c53-459f-824f-5db7f1ef454d",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9F",
                    NewExtensionFullName = "AS_5354132d-5cf6-4566-8185-711a4715afe0",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9d",
                    NewExtensionFullName = "AS_6db31f57-13b7-4b38-a910-7bc10377afb0",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9H",
                    NewExtensionFullName = "AS_cfe151ae-7aa0-4f2b-8b86-2eb719ee13bd",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9ã",
                    NewExtensionFullName = "AS_55cf57d1-2308-41f1-965b-cb5b14e7504b",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9Õ",
                    NewExtensionFullName = "AS_c37293f8-1c5d-47c6-8f53-2d527b341b34",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9Ã",
                    NewExtensionFullName = "AS_866d975d-79f3-4254-9cbf-fe31d74096f2",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9Ñ",
                    NewExtensionFullName = "AS_6c0b9096-7900-4783-a686-016d1b1d830b",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9å",
                    NewExtensionFullName = "AS_7815777a-084b-479c-a160-99cab0bc20a6",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9Ä",
                    NewExtensionFullName = "AS_489d758b-6f88-4544-8343-2ab968270056",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v98",
                    NewExtensionFullName = "AS_803f53de-cb3d-4ff1-b68b-84ce8cd376ae",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9j",
                    NewExtensionFullName = "AS_2da3b709-d12e-4d95-92c0-63045966b3fc",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v9ê",
                    NewExtensionFullName = "AS_feb9e719-046a-4db1-af66-2828038883cd",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v932",
                    NewExtensionFullName = "AS_b108b258-8e47-419e-9534-655902f3078b",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v938",
                    NewExtensionFullName = "AS_c9e0f30e-0bc9-4a02-ba5c-e4d62ed4c21b",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v934",
                    NewExtensionFullName = "AS_3c90b2e5-ba73-4d9a-a921-768caeab4257",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v933",
                    NewExtensionFullName = "AS_aa7df81e-2e13-49e6-917d-093cac130315",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v939",
                    NewExtensionFullName = "AS_ea3f33fc-c78c-40f7-8224-20412c0c5d64",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v935",
                    NewExtensionFullName = "AS_acc0fc1e-8959-416f-bca0-aa4e04536ee9",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93B",
                    NewExtensionFullName = "AS_047ded7b-6fb6-4867-ba63-e3b5d723669c",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93A",
                    NewExtensionFullName = "AS_321fab1c-d0ba-415b-9bb1-ea281e668d76",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v936",
                    NewExtensionFullName = "AS_59e2bf68-6e46-4e55-8a9f-616b1e3fffe0",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93z",
                    NewExtensionFullName = "AS_957dc4bc-51cd-40de-8266-1b01573e0254",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93Q",
                    NewExtensionFullName = "AS_d999528c-0396-45ed-b3b4-b71091bfe560",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93P",
                    NewExtensionFullName = "AS_4d2f4a96-c830-491f-845e-713bfefb4fd3",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93f",
                    NewExtensionFullName = "AS_4ec1d278-dec5-4b75-aa95-8ca39d343dbd",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93F",
                    NewExtensionFullName = "AS_bf5fcf34-fe91-4c76-8815-d2dcf213efbc",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93j",
                    NewExtensionFullName = "AS_28c04f1b-ab13-497a-b55c-adeb79530bfa",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93H",
                    NewExtensionFullName = "AS_00bd7f8c-398d-4b6b-812d-cdf6456075ec",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93Ã",
                    NewExtensionFullName = "AS_08a48293-5735-4fd3-a4b9-f936c4d5d108",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93Ñ",
                    NewExtensionFullName = "AS_b8d441f3-3bf9-449c-81d3-d11ffd61e4a3",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93å",
                    NewExtensionFullName = "AS_e267af13-fdcd-4688-8411-346f97fe7860",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "v93Ä",
                    NewExtensionFullName = "AS_d5e4e657-efa5-4a45-9e97-79c993de136b",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÁ",
                    NewExtensionFullName = "AS_27fc8c7b-3b10-4e61-8e95-c66ffbc6db06",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÀ",
                    NewExtensionFullName = "AS_9b84db3b-c80b-454c-86c3-a557bf4530b5",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÈ",
                    NewExtensionFullName = "AS_8f9ed232-7ff4-46b1-bf16-4600d895d2eb",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÉ",
                    NewExtensionFullName = "AS_b69423ec-a3f9-4d98-ba1a-f49be4f88db2",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÌ",
                    NewExtensionFullName = "AS_657425e1-a08e-4156-8bbb-97a1d94539eb",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÍ",
                    NewExtensionFullName = "AS_f202edf6-a975-448a-978b-9e70a988a82d",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÒ",
                    NewExtensionFullName = "AS_ca38c518-46cc-44d9-aa85-6480a6c7e656",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÓ",
                    NewExtensionFullName = "AS_157aa16e-e702-460b-a226-4dd658c5c48f",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÙ",
                    NewExtensionFullName = "AS_c93fc49d-31e2-4c78-997f-371725b0be0c",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÚ",
                    NewExtensionFullName = "AS_9f3aa7ac-d1d6-4e73-b469-0f6a0402b34f",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÇ",
                    NewExtensionFullName = "AS_06fba826-53f6-43b4-a5c4-d6b44a70134d",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomç",
                    NewExtensionFullName = "AS_3f9ebd98-e759-4249-8549-7e541065bc8f",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vom®",
                    NewExtensionFullName = "AS_34ab5ac1-19ef-432f-8adc-96aaedd9250a",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vom∞",
                    NewExtensionFullName = "AS_a682e2ad-147d-4c4d-991f-845b99af6e64",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vom≤",
                    NewExtensionFullName = "AS_cf7a4003-873e-44bf-8e05-f95d91087fe6",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vom∫",
                    NewExtensionFullName = "AS_d9d045b1-111f-4ba3-8cdc-13376149303f",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vom¥",
                    NewExtensionFullName = "AS_f57c2028-3eff-4045-8851-e3b2f75f3580",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vom©",
                    NewExtensionFullName = "AS_4db05907-a4ae-4cca-be80-d7cd29d36df4",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vom≥",
                    NewExtensionFullName = "AS_2c83bce1-d40a-46d8-984d-f4c2347c8530",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomø",
                    NewExtensionFullName = "AS_4467f8f4-8c6d-4e78-8f5f-742377a059da",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomπ",
                    NewExtensionFullName = "AS_1ecb2324-7da6-40ca-85fb-8e44ef58aa85",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomµ",
                    NewExtensionFullName = "AS_9c2eaf7a-fcfd-4cf4-af0e-d1f4fcf3b63d",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomª",
                    NewExtensionFullName = "AS_91bac367-c662-4c04-a777-1e043c35dacf",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomå",
                    NewExtensionFullName = "AS_ec7f022c-2306-4169-9f52-1496d19c2e41",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomî",
                    NewExtensionFullName = "AS_ec0a2b59-c4fe-4529-8448-2b12175693f4",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomô",
                    NewExtensionFullName = "AS_8f046f52-1b26-4e74-aac4-9fbfefa148ad",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomö",
                    NewExtensionFullName = "AS_0a004656-8014-4a98-888f-439439734c20",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomò",
                    NewExtensionFullName = "AS_814e8508-fcfc-4ae6-8a2a-aad4779598ef",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomó",
                    NewExtensionFullName = "AS_d1cc81cf-0002-449c-8ef7-ad2fde4e99c6",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomë",
                    NewExtensionFullName = "AS_25ae9311-b1e0-4919-ac75-e10be238f85a",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomê",
                    NewExtensionFullName = "AS_f7e17604-3d7b-4a09-9c17-c8aa44fb0d21",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomæ",
                    NewExtensionFullName = "AS_6896df85-17c3-45cf-8166-4a1a6f132ec9",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÜ",
                    NewExtensionFullName = "AS_96feecb2-b9eb-4451-985e-2f95e45402f1",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomâ",
                    NewExtensionFullName = "AS_83e0281a-7210-4962-8c07-f4f42ebe5c52",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomä",
                    NewExtensionFullName = "AS_36c8ae3c-bf56-4279-b2b5-66f6ad85d4c8",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomà",
                    NewExtensionFullName = "AS_99a6bc09-bd51-4ae3-87bd-57d1fb830478",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomá",
                    NewExtensionFullName = "AS_7923ea67-ea8f-4c26-bbd5-ccc05f397e00",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÅ",
                    NewExtensionFullName = "AS_f2726a19-fb91-4858-9a68-f12c696209a0",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÑ",
                    NewExtensionFullName = "AS_f76ba5a7-b555-4f9f-9f50-b2ff015c8ed2",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vomÆ",
                    NewExtensionFullName = "AS_09731b4d-9976-4891-8e30-a7102ad4a2fb",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vołl",
                    NewExtensionFullName = "AS_86908def-5ea4-49a0-9238-acd0d4c9f6e8",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "voł›",
                    NewExtensionFullName = "AS_d9389984-6cb3-4559-8a1a-d6b9db1d08eb",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "vołB",
                    NewExtensionFullName = "AS_9b2ce1e8-b556-4936-a1c8-b87a0d1d9a96",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "voła",
                    NewExtensionFullName = "AS_771e072c-b5a7-43e1-a1d3-f5143afaa233",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "voł¿",
                    NewExtensionFullName = "AS_43277600-a02f-4582-aab2-248355feee9e",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "voł–",
                    NewExtensionFullName = "AS_97c2795d-65da-4d09-9c93-61488101d12b",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "voł∆",
                    NewExtensionFullName = "AS_27d111db-91de-459a-b0a6-e7298d47257d",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "voł’",
                    NewExtensionFullName = "AS_d5f88db2-f437-4afe-906a-8f78a3968ea9",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "voł«",
                    NewExtensionFullName = "AS_914f2088-5c84-46bd-927c-12b3c972f99c",
                },
                new EnvRPCGeometry()
                {
                    RpcId = "voł*",
                    NewExtensionFullName = "AS_a3e27562-c691-4310-ac95-f87d7aab4c7c",
                },
                #endregion
            };
            // Nothing checks the table for repeated RpcId or NewExtensionFullName values. A
            // repeated row passes through both filters in GetAllRPCGeometries and appears twice in
            // its result.
            return result;
        }
    }
}
