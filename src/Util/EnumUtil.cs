/*
 * Converts between values of the enum T and their text forms by reflecting over the enum's public
 * fields. A DescriptionAttribute text is used where one exists, and the field name otherwise. The
 * lookups throw ArgumentException when T is not an enum or nothing matches, and GetMax uses
 * GetNoneOrDefault to seed its maximum.
 */
using System;
using System.ComponentModel;
using System.Linq;
using static MPenChartEditor.Common.Constants;

namespace MPenChartEditor.Util
{
    public static class EnumUtil<T> where T : struct, IConvertible
    {
        public static string GetEnumDescription(Enum enumValue)
        {
            var enumValueAsString = enumValue.ToString();
            var enumType = typeof(T);
            // Matches the value's name against T's names, ignoring case. A value of a different
            // enum type that has a member with the same name therefore also resolves, and no match
            // gives an empty string.
            var name = Enum.GetNames(enumType)
                .Where(d => d.Equals(enumValueAsString, StringComparison.CurrentCultureIgnoreCase))
                .FirstOrDefault();

            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }

            var customAttributes = enumType.GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Only the first DescriptionAttribute is used; without one, the member name itself is
            // returned.
            return customAttributes.Length == 0 ? name : ((DescriptionAttribute)customAttributes[0]).Description;
        }

        public static T GetEnumFromDescription(string description)
        {
            var type = typeof(T);

            if (!type.IsEnum)
            {
                throw new ArgumentException(Messages.MustBeEnumType);
            }

            // A field with a description matches only that exact, case-sensitive description. A
            // field without one matches only its exact name.
            foreach (var enumField in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(enumField, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                    {
                        return (T)enumField.GetValue(null);
                    }
                }
                else if (enumField.Name == description)
                {
                    return (T)enumField.GetValue(null);
                }
            }

            throw new ArgumentException(Messages.NotFound, $@"Description : {description}");
        }

        public static T GetEnum(string value)
        {
            var type = typeof(T);

            if (!type.IsEnum)
            {
                throw new ArgumentException(Messages.MustBeEnumType);
            }

            // Each field is tried in this order: its description (exact), then its name (ignoring
            // case), then its integer value as decimal text, such as "2" for a member whose value
            // is 2. A field that has a description is matched only by that description, because
            // the continue skips its name and number.
            foreach (var enumField in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(enumField, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == value)
                    {
                        return (T)enumField.GetValue(null);
                    }
                    else
                    {
                        continue;
                    }
                }

                if (enumField.Name.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    return (T)enumField.GetValue(null);
                }

                // IsSpecialName marks the enum's value__ backing field, which has no static value
                // to read, so it is skipped before the numeric comparison.
                if (enumField.IsSpecialName)
                {
                    continue;
                }

                // Convert.ToInt32 limits numeric matching to member values that fit in an int.
                if (Convert.ToInt32(enumField.GetValue(null)).ToString() == value)
                {
                    return (T)enumField.GetValue(null);
                }
            }

            throw new ArgumentException(Messages.NotFound, $@"Argument Value : {value}");
        }

        public static T GetNoneOrDefault()
        {
            var type = typeof(T);

            if (!type.IsEnum)
            {
                throw new ArgumentException(Messages.MustBeEnumType);
            }

            // Removing special-name fields leaves only the members. A member named exactly None is
            // returned if present; otherwise the first member that GetFields lists is returned,
            // and an enum with no members throws here.
            var fields = type.GetFields().Where(field => !field.IsSpecialName).ToList();

            foreach (var none in fields.Where(x => x.Name == @"None"))
            {
                return (T)none.GetValue(null);
            }

            return (T)fields[0].GetValue(null);
        }

        public static T GetMax(params T[] enums)
        {
            var type = typeof(T);

            if (!type.IsEnum)
            {
                throw new ArgumentException(Messages.MustBeEnumType);
            }

            // Seeding with the None or default member keeps the result from going below it, and
            // with no arguments that member is returned. Example: None = 0 with arguments of value
            // 2 and 5 gives 5.
            var max = Convert.ToInt32(GetNoneOrDefault());
            max = enums.Select(e => Convert.ToInt32(e)).Concat(new[] { max }).Max();

            // The maximum is parsed back into T from its decimal text.
            return (T)Enum.Parse(type, $@"{max}");
        }
    }
}
