/*
 * Holds the last values of the two analog inputs and three digital inputs. For each analog input
 * there is a flag that defaults to a volt setting. For each digital input there is its state, its
 * frequency and a pulse count. clone copies every field into a new instance.
 */
using System;

namespace velvitra
{
    public class wellano_inputs
    {
        public double ain1_value = 0;
        public bool ain1_setting_volt = true;

        public double ain2_value = 0;
        public bool ain2_setting_volt = true;

        public Boolean din1_value = false;
        public double din1_freq = 0;
        public UInt64 din1_pulseCtr = 0;

        public Boolean din2_value = false;
        public double din2_freq = 0;
        public UInt64 din2_pulseCtr = 0;

        public Boolean din3_value = false;
        public double din3_freq = 0;
        public UInt64 din3_pulseCtr = 0;

        /// <summary>
        /// All fields are value types, so this copy shares nothing with the original.
        /// </summary>
        public wellano_inputs clone()
        {
            return new wellano_inputs()
            {
                ain1_value = this.ain1_value,
                ain1_setting_volt = this.ain1_setting_volt,
                ain2_value = this.ain2_value,
                ain2_setting_volt = this.ain2_setting_volt,
                din1_value = this.din1_value,
                din1_freq = this.din1_freq,
                din1_pulseCtr = this.din1_pulseCtr,
                din2_value = this.din2_value,
                din2_freq = this.din2_freq,
                din2_pulseCtr = this.din2_pulseCtr,
                din3_value = this.din3_value,
                din3_freq = this.din3_freq,
                din3_pulseCtr = this.din3_pulseCtr
            };
        }
    }
}
