using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;

namespace misatix.Helpers
{
    public static class ArabicHelper
    {
        public static string NormalizeArabic(string text)
        {
            // Null and empty input both come back as an empty string, so callers never receive
            // null.
            if (string.IsNullOrEmpty(text)) return "";

            // 1. إزالة التشكيل (الحركات) تماماً لنعتمد على الأحرف الأساسية
            // هذا سيمكن البحث عن "محمد" حتى لو كتبت "مُحمَّد" بشكل مختلف
            string newText = text;
            // Only these eight Arabic harakat marks are removed; other combining marks and tatweel
            // stay in the text.
            string[] diacritics = { "ً", "ٌ", "ٍ", "َ", "ُ", "ِ", "ّ", "ْ" };
            foreach (var diacritic in diacritics)
            {
                // Removing marks first lets a voweled and an unvoweled spelling normalize to the
                // same letters before the letter replacements run.
                newText = newText.Replace(diacritic, "");
            }

            // 2. توحيد شكل الحروف (الهمزات)
            // نحول (أ, إ, آ) إلى (ا)
            newText = newText.Replace("أ", "ا")
                             .Replace("إ", "ا")
                             .Replace("آ", "ا");

            // 3. توحيد الياء والألف المقصورة
            // نحول (ى) إلى (ي)
            newText = newText.Replace("ى", "ي");

            // 4. توحيد التاء المربوطة (اختياري ولكن مفيد)
            // نحول (ة) إلى (ه) لسهولة البحث
            newText = newText.Replace("ة", "ه");

            // تنظيف المسافات الزائدة في البداية والنهاية
            return newText.Trim();
        }
    }
}
