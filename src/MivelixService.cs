using System;
using System.Runtime.InteropServices;

namespace MIVELIX.DLL
{
    /// <summary>
    /// The fixed Guid gives this interface a stable COM identity; changing it breaks COM clients
    /// already registered against it.
    /// </summary>
    [Guid("E02B682F-42BB-4866-9922-D866CFD05ABF")]
    public interface MivelixService
    {
        /// <summary>
        /// 配置文件OP_NO
        /// </summary>
        /// <returns></returns>
        String OP_NO();

        /// <summary>
        /// 配置文件RS_NO
        /// </summary>
        /// <returns></returns>
        String RS_NO();

        /// <summary>
        /// 配置文件SITE
        /// </summary>
        /// <returns></returns>
        String SITE();

        /// <summary>
        /// 通过员工号获取员工姓名和密码
        /// </summary>
        /// <param name="user_code">员工号</param>
        /// <returns></returns>
        String UserLogin(String user_code);

        /// <summary>
        /// 获取SFC基本数据
        /// </summary>
        /// <param name="sfc_no">SFC</param>
        /// <returns></returns>
        String GetData(String sfc_no);

        /// <summary>
        /// 获取SFC Pack数据
        /// </summary>
        /// <param name="sfc_no">SFC</param>
        /// <returns></returns>
        String GetPack(String sfc_no);

        /// <summary>
        /// 获取工单所有工序
        /// </summary>
        /// <param name="work_order">工单号</param>
        /// <returns></returns>
        String GetPackTechnologies(String work_order);

        /// <summary>
        /// 获取当前工序标准
        /// </summary>
        /// <param name="tech_no">工艺ID</param>
        /// <returns></returns>
        String GetTechnologyStandard(String tech_no);

        /// <summary>
        /// Overload that takes an operation id from the caller instead of the configured OP_NO.
        /// </summary>
        String GetTechnologyStandard(String tech_no, String opeation_id);

        /// <summary>
        /// 获取指令单基本信息
        /// </summary>
        /// <param name="shop_order"></param>
        /// <returns></returns>
        String GetShopOrderInfo(String shop_order);

        /// <summary>
        /// 数据上传接口
        /// </summary>
        /// <param name="resource_id">资源代码，产线前工段用P打头代表前半段其他无此标记</param>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        String UploadData_S(String resource_id, String cz_date, String status, String jsonData);

        /// <summary>
        /// Same shape as UploadData_P without an sfc; the resource_id prefix rule stated for the P
        /// variants is the caller's convention.
        /// </summary>
        String UploadData_W(String resource_id, String cz_date, String jsonData);

        /// <summary>
        /// 数据上传接口
        /// </summary>
        /// <param name="resource_id">资源代码，产线前工段用P打头代表前半段</param>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        String UploadData_P(String resource_id, String cz_date, String jsonData);

        /// <summary>
        /// 数据上传接口
        /// </summary>
        /// <param name="sfc"></param>
        /// <param name="resource_id">资源代码，产线前工段用P打头代表前半段</param>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        String UploadData_P(String resource_id, String cz_date, String jsonData, String sfc);

        /// <summary>
        /// 数据上传接口
        /// </summary>
        /// <param name="sfc"></param>
        /// <param name="resource_id">资源代码，产线前工段用P打头代表前半段</param>
        /// <param name="flag">标志，分为1、2、3，分别代表NG、过站、放行作业</param>
        /// <param name="ng_code">报警代码</param>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        String UploadData_F(String sfc, String resource_id, String cz_date, String cz_user, String flag, String ng_code, String jsonData);

        /// <summary>
        /// 过站数据
        /// </summary>
        /// <param name="sfc"></param>
        /// <param name="resource_id"></param>
        /// <param name="flag"></param>
        /// <param name="ng_code"></param>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        String UploadData_F(String sfc, String resource_id, String cz_date, String cz_user, String flag, String ng_code, String jsonData, String opeation_id);


        /// <summary>
        /// 数据上传接口
        /// </summary>
        /// <param name="jsonData">程控的数据格式{SFC, 数据}</param>
        /// <returns></returns>
        String UploadData_F(String resource_id, String cz_date, String cz_user, String jsonData);

        /// <summary>
        /// 获取组装批信息
        /// </summary>
        /// <param name="resource_id"></param>
        /// <param name="batch_no"></param>
        /// <param name="shop_order"></param>
        /// <returns></returns>
        String GetBatchInfo(String resource_id, String batch_no, String shop_order);

        /// <summary>
        /// 上传报警记录
        /// </summary>
        /// <param name="sfc"></param>
        /// <param name="resource_id"></param>
        /// <param name="jsonData"></param>
        /// <param name="create_user"></param>
        /// <param name="create_date"></param>
        /// <returns></returns>
        String UploadData_A(String sfc, String resource_id, String jsonData, String create_user, String create_date);


        /// <summary>
        /// Every value is passed as a string, so numeric inputs such as i_v and i_time must be
        /// formatted by the caller.
        /// </summary>
        String GetOcvKValue(String sfc, String type, String i_v, String i_time, String cell_type);

        String GetWorkOrderRules(String work_order);

        String GetCellLevel(String cell_barcode);

        String GetCellLots(String cellbarcode, String startLot, String endLot);

        String GetPcbTestResult(String pcb_barcode);

        /// <summary>
        /// cell_barcodes is a single string holding several barcodes in one argument.
        /// </summary>
        String SetCellBindXlb(String cell_barcodes, String xlb_barcode, String ppid_barcode, String work_order, int cell_type, String bind_date, String user, String lervel);

        /// <summary>
        /// Overload that adds resource and operation ids in place of the configured defaults.
        /// </summary>
        String SetCellBindXlb(String cell_barcodes, String xlb_barcode, String ppid_barcode, String work_order, int cell_type, String bind_date, String user, String lervel, String resource_id, String opeation_id);

        String GetBasket(String Basket);

        /// <summary>
        /// box_type and type are integers while jsonData carries the detail as text;
        /// old_box_barcode names the box being replaced.
        /// </summary>
        String SetBasket(String box_barcode, String cell_barcode, int box_type, int type, String jsonData, String old_box_barcode);

        String SetFRData(String sfc, String jsonData);

        String SetOcvData(String sfc, int type, String jsonData);
    }
}
