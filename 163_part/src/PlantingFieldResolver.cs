/*
 * Maps each schedule field type to the GUID of a shared parameter and resolves those GUIDs to
 * parameter element ids in a document. Initialize fills the id cache and the per-row helper. The
 * resolvable checks, GetParameterId and the schedule-row methods depend on Initialize having run,
 * while HasPlantMix and HasFamilyThumbnail read elements by GUID directly. CopyParameters moves
 * writable parameter values from one element to another, matching them by definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingAreaSchedule.Common;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class PlantingFieldResolver : IElementProcessor
    {
        /// <summary>
        /// Each string must parse as a GUID, because GetGuid and GetId pass it to the Guid
        /// constructor.
        /// </summary>
        private readonly Dictionary<EnvScheduleFieldType, string> _projectParameters = new Dictionary<EnvScheduleFieldType, string>
    {
        {
            EnvScheduleFieldType.PlantMixName,
            StringDecoder.xy(-934433721)
        },
        {
            EnvScheduleFieldType.PlantingArea,
            StringDecoder.xy(-934433640)
        },
        {
            EnvScheduleFieldType.Density,
            StringDecoder.xy(-934433619)
        },
        {
            EnvScheduleFieldType.PlantMix,
            StringDecoder.xy(-934433594)
        },
        {
            EnvScheduleFieldType.TotalPlantingCount,
            StringDecoder.xy(-934433509)
        },
        {
            EnvScheduleFieldType.FamilyThumbnail,
            StringDecoder.xy(-934433492)
        },
        {
            EnvScheduleFieldType.PlantingCount,
            StringDecoder.xy(-934433471)
        },
        {
            EnvScheduleFieldType.Spacing,
            StringDecoder.xy(-934433382)
        }
    };

        /// <summary>
        /// Empty until Initialize runs, so the indexer in GetParameterId and ParameterHaveElementId
        /// throws KeyNotFoundException before that. A shared parameter missing from the document is
        /// stored as InvalidElementId rather than left out.
        /// </summary>
        private Dictionary<EnvScheduleFieldType, ElementId> _elementIds = new Dictionary<EnvScheduleFieldType, ElementId>();

        private SharedParameterRegistry _projectParametersValueManager;

        public void Initialize(Document document)
        {
            _elementIds = GetElementIds(document);
            _projectParametersValueManager = new SharedParameterRegistry(document);
        }

        /// <summary>
        /// Every field except FamilyThumbnail must exist in the document; the thumbnail is checked
        /// separately by AreThumbnailFieldsResolvable.
        /// </summary>
        public bool AreFieldsResolvable()
        {
            return _projectParameters.Keys.Where((EnvScheduleFieldType p) => p != EnvScheduleFieldType.FamilyThumbnail).All(ParameterHaveElementId);
        }

        private Dictionary<EnvScheduleFieldType, ElementId> GetElementIds(Document document)
        {
            return _projectParameters.ToDictionary((KeyValuePair<EnvScheduleFieldType, string> p) => p.Key, (KeyValuePair<EnvScheduleFieldType, string> p) => GetId(p.Value, document));
        }

        private ElementId GetId(string guid, Document document)
        {
            return SharedParameterElement.Lookup(document, new Guid(guid))?.Id ?? ElementId.InvalidElementId;
        }

        private Guid GetGuid(EnvScheduleFieldType fieldType)
        {
            return new Guid(_projectParameters[fieldType]);
        }

        public bool HasPlantMix(Element element)
        {
            Parameter parameter = element.get_Parameter(GetGuid(EnvScheduleFieldType.PlantMix));
            if (parameter == null)
            {
                return false;
            }
            // A parameter that exists but holds blank or whitespace text counts as no plant mix.
            return !string.IsNullOrWhiteSpace(parameter.AsString());
        }

        public ElementId GetParameterId(EnvScheduleFieldType name)
        {
            return _elementIds[name];
        }

        public bool HasFamilyThumbnail(Element element)
        {
            Parameter parameter = element.get_Parameter(GetGuid(EnvScheduleFieldType.FamilyThumbnail));
            if (parameter == null)
            {
                return false;
            }
            // The thumbnail parameter stores an element id, and InvalidElementId means no image is
            // assigned.
            return !parameter.AsElementId().Equals(ElementId.InvalidElementId);
        }

        public void CopyParameters(Element elementFrom, Element elementTo, IList<ElementId> forbiddenParameters)
        {
            // The parameters are copied into a list first, and each target parameter is found by
            // the source's Definition. Forbidden ids and read-only source parameters are skipped,
            // and a target without a matching parameter is left alone.
            foreach (Parameter item in elementFrom.Parameters.Cast<Parameter>().ToList())
            {
                if (!forbiddenParameters.Contains(item.Id) && !item.IsReadOnly)
                {
                    Parameter parameter = elementTo.get_Parameter(item.Definition);
                    if (parameter != null)
                    {
                        SetValue(item, parameter);
                    }
                }
            }
        }

        public void ResolveThumbnailParameter(Document document)
        {
            // Only the thumbnail entry is refreshed; the other cached ids keep the values from
            // Initialize.
            _elementIds[EnvScheduleFieldType.FamilyThumbnail] = GetId(_projectParameters[EnvScheduleFieldType.FamilyThumbnail], document);
        }

        /// <summary>
        /// Only PlantingArea and TotalPlantingCount are required here, as chosen by
        /// AreMustHaveParameters.
        /// </summary>
        public bool AreThumbnailFieldsResolvable()
        {
            return _projectParameters.Keys.Where(AreMustHaveParameters).All(ParameterHaveElementId);
        }

        public bool HasScheduleRow(int seqNumber)
        {
            return _projectParametersValueManager.AreParametersAvailable(seqNumber);
        }

        public ElementId GetScheduleRowId(int seqNumber)
        {
            return _projectParametersValueManager.GetParameterId(seqNumber);
        }

        private bool AreMustHaveParameters(EnvScheduleFieldType fieldType)
        {
            switch (fieldType)
            {
                case EnvScheduleFieldType.PlantingArea:
                case EnvScheduleFieldType.TotalPlantingCount:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Copies according to the source's storage type. StorageType.None falls through with
        /// nothing set, and a failing Set is swallowed so one bad parameter does not stop
        /// CopyParameters.
        /// </summary>
        private void SetValue(Parameter source, Parameter parameterNew)
        {
            try
            {
                switch (source.StorageType)
                {
                    case StorageType.Integer:
                        {
                            int value3 = source.AsInteger();
                            parameterNew.Set(value3);
                            break;
                        }
                    case StorageType.Double:
                        {
                            double value2 = source.AsDouble();
                            parameterNew.Set(value2);
                            break;
                        }
                    case StorageType.String:
                        {
                            string value = source.AsString();
                            parameterNew.Set(value);
                            break;
                        }
                    case StorageType.ElementId:
                        {
                            ElementId value4 = source.AsElementId();
                            parameterNew.Set(value4);
                            break;
                        }
                }
            }
            catch
            {
            }
        }

        private bool ParameterHaveElementId(EnvScheduleFieldType fieldType)
        {
            return !_elementIds[fieldType].Equals(ElementId.InvalidElementId);
        }
    }
