/*
 * Returns the given SkillModel, or a new one when it is null.
 */
using Backend.Model;
using GameSparks.Core;

namespace Backend.Model
{
    static class SkillModelMapper
    {
        public static SkillModel UpdateSkills(this SkillModel model, GSData data)
        {
            if (model == null)
                model = new SkillModel();
            return model;
        }
    }
}
