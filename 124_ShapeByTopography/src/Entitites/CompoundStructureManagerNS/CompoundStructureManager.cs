    /*
     * Works out vertical offsets for Revit host elements from the compound layer structure of
     * their type and from their level plus an offset parameter. GetStructuralLayerOffset adds up
     * layer widths down to the chosen alignment face. IsMessageNeeded checks whether the variable
     * layer lies above the core, or whether any layer above the core has real width.
     * GetOffsetForPoints compares a minimum elevation with the level elevation plus the value read
     * through GetOffsetParameter. The class keeps no state, so its methods can be called in any
     * order.
     */
    using Autodesk.Revit.DB;
    using Autodesk.Revit.Exceptions;
    using System;
    using System.Linq;

    namespace ShapeByTopography.Entitites.CompoundStructureManagerNS
    {
        public class CompoundStructureManager
        {
            public CompoundStructureManager()
            {
            }

            /// <summary>
            /// Gets offset for element face from structural layer if align face item type is other than FinishFaceTop. Otherwise, returns 0.
            /// </summary>
            public double GetStructuralLayerOffset(Element element, AlignFaceItem.AlignFaceType alignFaceType)
            {
                CompoundStructure compStructure;
                double reulst;

                // FinishFaceTop returns zero before the element type is even looked up.
                if (alignFaceType.Equals(AlignFaceItem.AlignFaceType.FinishFaceTop)) return 0;

                // The direct cast throws if the type element is not a HostObjAttributes; the null
                // check below only covers a type id that resolves to nothing.
                var type = (HostObjAttributes)element.Document.GetElement(element.GetTypeId());

                if (type is null) return 0;

                compStructure = type.GetCompoundStructure();

                if (compStructure is null) return 0;

                // Starts at zero, so any align type without a case below returns 0.
                reulst = 0;

                switch (alignFaceType)
                {
                    case AlignFaceItem.AlignFaceType.FinishFaceBottom:

                        // FinishFaceBottom uses the full thickness of all layers.
                        reulst = compStructure.GetWidth();

                        break;
                    case AlignFaceItem.AlignFaceType.CoreTop:

                        // CoreTop adds the layers before the first core layer (indices 0 to
                        // first-1); with first core index 2 and widths 0.05 and 0.1 this gives
                        // 0.15, and with index 0 the loop does not run and the result is 0.
                        for (int i = 0; i <= compStructure.GetFirstCoreLayerIndex() - 1; i++)
                        {
                            reulst += compStructure.GetLayerWidth(i);
                        }

                        break;
                    case AlignFaceItem.AlignFaceType.CoreBottom:

                        // CoreBottom also counts the last core layer itself; widths 0.05, 0.1 and
                        // 0.5 with last core index 2 give 0.65.
                        int lastIndex = compStructure.GetLastCoreLayerIndex();

                        for (int i = 0; i <= lastIndex; i++)
                        {
                            reulst += compStructure.GetLayerWidth(i);
                        }

                        break;
                }
                return reulst;
            }

            /// <summary>
            /// Returns true when Variable layer index is defined and non variable layer widths are greater than zero.
            /// </summary>
            public bool IsMessageNeeded(Element element)
            {
                var type = (HostObjAttributes)element.Document.GetElement(element.GetTypeId());

                if (type is null) return false;

                var compound = type.GetCompoundStructure();

                int index = compound.VariableLayerIndex;

                // A negative VariableLayerIndex means the structure has no variable layer, so no
                // message is needed.
                if (index < 0) return false;

                int core = compound.GetFirstCoreLayerIndex();

                // A variable layer above the core always needs the message.
                if (index < core) return true;

                // Otherwise the message is needed only if some layer above the core is thicker
                // than the 1E-05 tolerance, compared by absolute value.
                for (int i = 0; i <= core - 1; i++)
                {
                    if (Math.Abs(compound.GetLayerWidth(i)) > 1E-05)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns null when no variable layer is defined or the minimum elevation lies above the element's level elevation plus offset; otherwise the offset for element needed to set slab with above specified parameters of elevation.
            /// </summary>
            public double? GetOffsetForPoints(Element element, double minElevation)
            {
                Document doc = element.Document;

                var type = (HostObjAttributes)doc.GetElement(element.GetTypeId());

                if (type is null) return default;

                // Without a variable layer the result is null.
                if (type.GetCompoundStructure().VariableLayerIndex < 0) return default;

                var lvl = (Level)doc.GetElement(element.LevelId);

                double offset = GetOffsetParameter(element).AsDouble();

                // With a level at 10 and an offset of 0.5 this is 10.5; minElevation 9.8 then
                // returns -0.7, 11 returns null, and exactly 10.5 returns 0.
                double eleven = lvl.ProjectElevation + offset;

                if (minElevation > eleven) return default;

                return minElevation - eleven;
            }

            /// <summary>
            /// Matches the exact runtime type only, and returns null for any element that is
            /// neither a Toposolid nor a Floor.
            /// </summary>
            public Parameter GetOffsetParameter(Element element)
            {
                var elementType = element.GetType();

                if (elementType == typeof(Toposolid))
                {
                    return element.get_Parameter((BuiltInParameter)(-1155255)); //m_baseOffset
                }
                else if (elementType == typeof(Floor))
                {
                    return element.get_Parameter((BuiltInParameter)(-1001951)); //FLOOR_HEIGHTABOVELEVEL_PARAM
                }

                return null;
            }

        }
    }
