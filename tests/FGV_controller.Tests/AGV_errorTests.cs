/*
 * Tests that set_all_error_name turns the er flags into string_error_all, a leading NUL and then
 * each set flag's name plus ", " in index order, with no flags set and with the last index, 175.
 */
using agv_controller_s_v2;
using Xunit;

namespace FGV_controller.Tests
{
    public class AGV_errorTests
    {
        [Fact]
        public void Set_all_error_name_lists_each_set_flag_in_index_order()
        {
            AGV_error agv_error = new AGV_error();
            agv_error.er[2] = true;
            // Index 2 is set before index 0, so the expected order shows index order, not
            // assignment order.
            agv_error.er[0] = true;

            agv_error.set_all_error_name();

            Assert.Equal("\0非常停止, 後障害物センサ防護領域検知, ", agv_error.string_error_all);
        }

        [Fact]
        public void Set_all_error_name_edges_no_flag_and_the_last_flag()
        {
            AGV_error agv_error = new AGV_error();

            agv_error.set_all_error_name();
            Assert.Equal("\0", agv_error.string_error_all);

            agv_error.er[175] = true;
            agv_error.set_all_error_name();
            Assert.Equal("\0reserve56-8, ", agv_error.string_error_all);
        }
    }
}
