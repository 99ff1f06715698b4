// MainCloudViewModel imports this namespace; the top tips are FlyOutControl views of FlyOutTipsModel.
namespace AnyTrans_for_Cloud.Controls.TopTips { }
