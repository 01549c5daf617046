using System.Linq;
using System.Runtime.CompilerServices;
using CsvHelper;
using CsvHelper.Configuration;

namespace SB_Setting_Tool.Definitions
{
    /// <summary>
    /// The sealed class GuidanceMap.
    /// </summary>
    public sealed class GuidanceMap : ClassMap<Guidance>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GuidanceMap"/> class.
        /// </summary>
        public GuidanceMap()
        {
            // The suffix is read from the first column and the two display names from the next
            // two, so swapping the language columns would show each name under the wrong label.
            this.Map(x => x.LanguageSuffix, true).Index(0);
            this.Map(x => x.LanguageInJapanese, true).Index(1);
            this.Map(x => x.LanguageInEnglish, true).Index(2);
        }
    }

    /// <summary>
    /// The UpdateJudgment class.
    /// </summary>
    [System.Serializable]
    public class UpdateJudgment
    {
        /// <summary>
        /// Gets or sets the value of the name.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Gets or sets the value of the method.
        /// </summary>
        public string method { get; set; }

        /// <summary>
        /// Gets or sets the value of the value.
        /// </summary>
        public string value { get; set; }

        /// <summary>
        /// Gets or sets the value of the location.
        /// </summary>
        public string location { get; set; }
    }

    /// <summary>
    /// UpdateJudgmentMap
    /// </summary>
    public sealed class UpdateJudgmentMap : ClassMap<UpdateJudgment>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateJudgmentMap"/> class.
        /// </summary>
        public UpdateJudgmentMap()
        {
            // Each rule row binds by position: name first, then method, value and location, and
            // header names are not matched.
            this.Map(x => x.name, true).Index(0);
            // Changing any index here changes which field every existing rule file fills, so all
            // rule files must keep this column order.
            this.Map(x => x.method, true).Index(1);
            this.Map(x => x.value, true).Index(2);
            this.Map(x => x.location, true).Index(3);
        }
    }

    /// <summary>
    /// The Guidance class.
    /// </summary>
    [System.Serializable]
    public class Guidance
    {
        /// <summary>
        /// Gets or sets the value of the LanguageSuffix.
        /// </summary>
        public string LanguageSuffix { get; set; }

        /// <summary>
        /// Gets or sets the value of the LanguageInJapanese.
        /// </summary>
        public string LanguageInJapanese { get; set; }

        /// <summary>
        /// Gets or sets the value of the LanguageInEnglish.
        /// </summary>
        public string LanguageInEnglish { get; set; }
    }
}
