/*
 * Holds a model's identity and edition and model-type text, with a parser that splits text of the
 * form "edition (type)".
 */
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Model
{
    public class ModelSpecification
    {
        /// <summary>
        /// Both groups are greedy and the text must end in ")". So "Golf VII (5G)" gives "Golf VII
        /// " with the trailing space kept and "5G". "A (B) (C)" gives "A (B) " and "C".
        /// </summary>
        static readonly Regex EditionModelTypeRegex = new Regex("^(?<editionAggregated>.*)\\((?<modelType>.*)\\)$", RegexOptions.Compiled);

        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ModelType { get; set; }
        public string EditionAggregated { get; set; }

        public ModelSpecification Clone()
        {
            return new ModelSpecification
            {
                Id = Id,
                Name = Name,
                Description = Description,
                ModelType = ModelType,
                EditionAggregated = EditionAggregated
            };
        }

        /// <summary>
        /// This returns true for every input. Text that does not match becomes EditionAggregated
        /// alone, and ModelType is left null.
        /// </summary>
        public static bool TryParse(string source, out ModelSpecification modelSpecification)
        {
            var match = EditionModelTypeRegex.Match(source);
            if (!match.Success)
            {
                modelSpecification = new ModelSpecification
                {
                    EditionAggregated = source
                };
                return true;
            }

            modelSpecification = new ModelSpecification
            {
                EditionAggregated = match.Groups["editionAggregated"].Value,
                ModelType = match.Groups["modelType"].Value
            };
            return true;
        }
    }
}
