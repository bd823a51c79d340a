/*
 * Holds the states of four digital outputs and the value of one analog output. clone copies all
 * five fields into a new instance.
 */
namespace velvitra
{
    public class wellano_outputs
    {
        public bool dout1_value = false;
        public bool dout2_value = false;
        public bool dout3_value = false;
        public bool dout4_value = false;
        public double aout1_value = 0;

        public wellano_outputs clone()
        {
            return new wellano_outputs() { dout1_value = this.dout1_value, dout2_value = this.dout2_value, dout3_value = this.dout3_value, dout4_value = this.dout4_value, aout1_value = this.aout1_value };
        }
    }
}
