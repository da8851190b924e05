using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Infragistics.Win;

namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>
    /// Date and time picker that starts on today and takes an input mask of {date} and {time} parts.
    /// </summary>
    public class SimpleDateTimePicker : DateTimePicker, ISupportInitialize
    {
        private string mMaskInput;

        public SimpleDateTimePicker()
        {
            base.Value = DateTime.Today;
        }

        public EmbeddableElementDisplayStyle DisplayStyle { get; set; }

        /// <summary>
        /// Mask such as "{date} {longtime}": each part shows in the current culture's pattern.
        /// </summary>
        public string MaskInput
        {
            get { return mMaskInput; }
            set
            {
                mMaskInput = value;
                DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
                CustomFormat = value.Replace("{date}", format.ShortDatePattern).Replace("{longtime}", format.LongTimePattern).Replace("{time}", format.ShortTimePattern);
                Format = DateTimePickerFormat.Custom;
            }
        }

        public new object Value
        {
            get { return base.Value; }
            set { base.Value = Convert.ToDateTime(value); }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
