/*
 * Declares a long run of static string properties on the partial class TEXT. Any code can read
 * them, but only code inside TEXT can write them, because each setter is private. Nothing here is
 * per instance, so each property holds one shared value: null until TEXT assigns it, then whatever
 * string was assigned last. The properties contain no logic, so their contents depend entirely on
 * when and how TEXT sets them.
 */
using UnityEngine;
namespace RENTALIN
{
	public partial class TEXT{
		/// <summary>
		/// Each auto-property gets a hidden static backing field from the compiler. A read is a
		/// plain field load, and an assignment written anywhere outside TEXT fails to compile
		/// because the setter is private.
		/// </summary>
		public static string no9693 {
			get;
			private set;
		}
		public static string no9694 {
			get;
			private set;
		}
		public static string no9695 {
			get;
			private set;
		}
		public static string no9696 {
			get;
			private set;
		}
		public static string no9697 {
			get;
			private set;
		}
		public static string no9698 {
			get;
			private set;
		}
		public static string no9699 {
			get;
			private set;
		}
		public static string no9700 {
			get;
			private set;
		}
		public static string no9701 {
			get;
			private set;
		}
		public static string no9702 {
			get;
			private set;
		}
		public static string no9703 {
			get;
			private set;
		}
		public static string no9704 {
			get;
			private set;
		}
		public static string no9705 {
			get;
			private set;
		}
		public static string no9706 {
			get;
			private set;
		}
		public static string no9707 {
			get;
			private set;
		}
		public static string no9708 {
			get;
			private set;
		}
		public static string no9709 {
			get;
			private set;
		}
		public static string no9710 {
			get;
			private set;
		}
		public static string no9711 {
			get;
			private set;
		}
		public static string no9712 {
			get;
			private set;
		}
		public static string no9713 {
			get;
			private set;
		}
		public static string no9714 {
			get;
			private set;
		}
		public static string no9715 {
			get;
			private set;
		}
		public static string no9716 {
			get;
			private set;
		}
		public static string no9717 {
			get;
			private set;
		}
		public static string no9718 {
			get;
			private set;
		}
		public static string no9719 {
			get;
			private set;
		}
		public static string no9720 {
			get;
			private set;
		}
		public static string no9721 {
			get;
			private set;
		}
		public static string no9722 {
			get;
			private set;
		}
		public static string no9723 {
			get;
			private set;
		}
		public static string no9724 {
			get;
			private set;
		}
		public static string no9725 {
			get;
			private set;
		}
		public static string no9726 {
			get;
			private set;
		}
		public static string no9727 {
			get;
			private set;
		}
		public static string no9728 {
			get;
			private set;
		}
		public static string no9729 {
			get;
			private set;
		}
		public static string no9730 {
			get;
			private set;
		}
		public static string no9731 {
			get;
			private set;
		}
		public static string no9732 {
			get;
			private set;
		}
		public static string no9733 {
			get;
			private set;
		}
		public static string no9734 {
			get;
			private set;
		}
		public static string no9735 {
			get;
			private set;
		}
		public static string no9736 {
			get;
			private set;
		}
		public static string no9737 {
			get;
			private set;
		}
		public static string no9738 {
			get;
			private set;
		}
		public static string no9739 {
			get;
			private set;
		}
		public static string no9740 {
			get;
			private set;
		}
		public static string no9741 {
			get;
			private set;
		}
		public static string no9742 {
			get;
			private set;
		}
		public static string no9743 {
			get;
			private set;
		}
		public static string no9744 {
			get;
			private set;
		}
		public static string no9745 {
			get;
			private set;
		}
		public static string no9746 {
			get;
			private set;
		}
		public static string no9747 {
			get;
			private set;
		}
		public static string no9748 {
			get;
			private set;
		}
		public static string no9749 {
			get;
			private set;
		}
		public static string no9750 {
			get;
			private set;
		}
		public static string no9751 {
			get;
			private set;
		}
		public static string no9752 {
			get;
			private set;
		}
		public static string no9753 {
			get;
			private set;
		}
		public static string no9754 {
			get;
			private set;
		}
		public static string no9755 {
			get;
			private set;
		}
		public static string no9756 {
			get;
			private set;
		}
		public static string no9757 {
			get;
			private set;
		}
		public static string no9758 {
			get;
			private set;
		}
		public static string no9759 {
			get;
			private set;
		}
		public static string no9760 {
			get;
			private set;
		}
		public static string no9761 {
			get;
			private set;
		}
		public static string no9762 {
			get;
			private set;
		}
		public static string no9763 {
			get;
			private set;
		}
		public static string no9764 {
			get;
			private set;
		}
		public static string no9765 {
			get;
			private set;
		}
		public static string no9766 {
			get;
			private set;
		}
		public static string no9767 {
			get;
			private set;
		}
		public static string no9768 {
			get;
			private set;
		}
		public static string no9769 {
			get;
			private set;
		}
		public static string no9770 {
			get;
			private set;
		}
		public static string no9771 {
			get;
			private set;
		}
		public static string no9772 {
			get;
			private set;
		}
		public static string no9773 {
			get;
			private set;
		}
		public static string no9774 {
			get;
			private set;
		}
		public static string no9775 {
			get;
			private set;
		}
		public static string no9776 {
			get;
			private set;
		}
		public static string no9777 {
			get;
			private set;
		}
		public static string no9778 {
			get;
			private set;
		}
		public static string no9779 {
			get;
			private set;
		}
		public static string no9780 {
			get;
			private set;
		}
		public static string no9781 {
			get;
			private set;
		}
		public static string no9782 {
			get;
			private set;
		}
		public static string no9783 {
			get;
			private set;
		}
		public static string no9784 {
			get;
			private set;
		}
		public static string no9785 {
			get;
			private set;
		}
		public static string no9786 {
			get;
			private set;
		}
		public static string no9787 {
			get;
			private set;
		}
		public static string no9788 {
			get;
			private set;
		}
		public static string no9789 {
			get;
			private set;
		}
		public static string no9790 {
			get;
			private set;
		}
		public static string no9791 {
			get;
			private set;
		}
		public static string no9792 {
			get;
			private set;
		}
		public static string no9793 {
			get;
			private set;
		}
		public static string no9794 {
			get;
			private set;
		}
		public static string no9795 {
			get;
			private set;
		}
		public static string no9796 {
			get;
			private set;
		}
		public static string no9797 {
			get;
			private set;
		}
		public static string no9798 {
			get;
			private set;
		}
		public static string no9799 {
			get;
			private set;
		}
		public static string no9800 {
			get;
			private set;
		}
		public static string no9801 {
			get;
			private set;
		}
		public static string no9802 {
			get;
			private set;
		}
		public static string no9803 {
			get;
			private set;
		}
		public static string no9804 {
			get;
			private set;
		}
		public static string no9805 {
			get;
			private set;
		}
		public static string no9806 {
			get;
			private set;
		}
		public static string no9807 {
			get;
			private set;
		}
		public static string no9808 {
			get;
			private set;
		}
		public static string no9809 {
			get;
			private set;
		}
		public static string no9810 {
			get;
			private set;
		}
		public static string no9811 {
			get;
			private set;
		}
		public static string no9812 {
			get;
			private set;
		}
		public static string no9813 {
			get;
			private set;
		}
		public static string no9814 {
			get;
			private set;
		}
		public static string no9815 {
			get;
			private set;
		}
		public static string no9816 {
			get;
			private set;
		}
		public static string no9817 {
			get;
			private set;
		}
		public static string no9818 {
			get;
			private set;
		}
		public static string no9819 {
			get;
			private set;
		}
		public static string no9820 {
			get;
			private set;
		}
		public static string no9821 {
			get;
			private set;
		}
		public static string no9822 {
			get;
			private set;
		}
		public static string no9823 {
			get;
			private set;
		}
		public static string no9824 {
			get;
			private set;
		}
		public static string no9825 {
			get;
			private set;
		}
		public static string no9826 {
			get;
			private set;
		}
		public static string no9827 {
			get;
			private set;
		}
		public static string no9828 {
			get;
			private set;
		}
		public static string no9829 {
			get;
			private set;
		}
		public static string no9830 {
			get;
			private set;
		}
		public static string no9831 {
			get;
			private set;
		}
		public static string no9832 {
			get;
			private set;
		}
		public static string no9833 {
			get;
			private set;
		}
		public static string no9834 {
			get;
			private set;
		}
		public static string no9835 {
			get;
			private set;
		}
		public static string no9836 {
			get;
			private set;
		}
		public static string no9837 {
			get;
			private set;
		}
		public static string no9838 {
			get;
			private set;
		}
		public static string no9839 {
			get;
			private set;
		}
		public static string no9840 {
			get;
			private set;
		}
		public static string no9841 {
			get;
			private set;
		}
		/// <summary>
		/// Since these are static, an assignment is seen at once by every reader. There is no
		/// per-object copy to reset, so a value stays until TEXT assigns a new one.
		/// </summary>
		public static string no9842 {
			get;
			private set;
		}
		public static string no9843 {
			get;
			private set;
		}
		public static string no9844 {
			get;
			private set;
		}
		public static string no9845 {
			get;
			private set;
		}
		public static string no9846 {
			get;
			private set;
		}
		public static string no9847 {
			get;
			private set;
		}
		public static string no9848 {
			get;
			private set;
		}
		public static string no9849 {
			get;
			private set;
		}
		public static string no9850 {
			get;
			private set;
		}
		public static string no9851 {
			get;
			private set;
		}
		public static string no9852 {
			get;
			private set;
		}
		public static string no9853 {
			get;
			private set;
		}
		public static string no9854 {
			get;
			private set;
		}
		public static string no9855 {
			get;
			private set;
		}
		public static string no9856 {
			get;
			private set;
		}
		public static string no9857 {
			get;
			private set;
		}
		public static string no9858 {
			get;
			private set;
		}
		public static string no9859 {
			get;
			private set;
		}
		public static string no9860 {
			get;
			private set;
		}
		public static string no9861 {
			get;
			private set;
		}
		public static string no9862 {
			get;
			private set;
		}
		public static string no9863 {
			get;
			private set;
		}
		public static string no9864 {
			get;
			private set;
		}
		public static string no9865 {
			get;
			private set;
		}
		public static string no9866 {
			get;
			private set;
		}
		public static string no9867 {
			get;
			private set;
		}
		public static string no9868 {
			get;
			private set;
		}
		public static string no9869 {
			get;
			private set;
		}
		public static string no9870 {
			get;
			private set;
		}
		public static string no9871 {
			get;
			private set;
		}
		public static string no9872 {
			get;
			private set;
		}
		public static string no9873 {
			get;
			private set;
		}
		public static string no9874 {
			get;
			private set;
		}
		public static string no9875 {
			get;
			private set;
		}
		public static string no9876 {
			get;
			private set;
		}
		public static string no9877 {
			get;
			private set;
		}
		public static string no9878 {
			get;
			private set;
		}
		public static string no9879 {
			get;
			private set;
		}
		public static string no9880 {
			get;
			private set;
		}
		public static string no9881 {
			get;
			private set;
		}
		public static string no9882 {
			get;
			private set;
		}
		public static string no9883 {
			get;
			private set;
		}
		public static string no9884 {
			get;
			private set;
		}
		public static string no9885 {
			get;
			private set;
		}
		public static string no9886 {
			get;
			private set;
		}
		public static string no9887 {
			get;
			private set;
		}
		public static string no9888 {
			get;
			private set;
		}
		public static string no9889 {
			get;
			private set;
		}
		public static string no9890 {
			get;
			private set;
		}
		public static string no9891 {
			get;
			private set;
		}
		public static string no9892 {
			get;
			private set;
		}
		public static string no9893 {
			get;
			private set;
		}
		public static string no9894 {
			get;
			private set;
		}
		public static string no9895 {
			get;
			private set;
		}
		public static string no9896 {
			get;
			private set;
		}
		public static string no9897 {
			get;
			private set;
		}
		public static string no9898 {
			get;
			private set;
		}
		public static string no9899 {
			get;
			private set;
		}
		public static string no9900 {
			get;
			private set;
		}
		public static string no9901 {
			get;
			private set;
		}
		public static string no9902 {
			get;
			private set;
		}
		public static string no9903 {
			get;
			private set;
		}
		public static string no9904 {
			get;
			private set;
		}
		public static string no9905 {
			get;
			private set;
		}
		public static string no9906 {
			get;
			private set;
		}
		public static string no9907 {
			get;
			private set;
		}
		public static string no9908 {
			get;
			private set;
		}
		public static string no9909 {
			get;
			private set;
		}
		public static string no9910 {
			get;
			private set;
		}
		public static string no9911 {
			get;
			private set;
		}
		public static string no9912 {
			get;
			private set;
		}
		public static string no9913 {
			get;
			private set;
		}
		public static string no9914 {
			get;
			private set;
		}
		public static string no9915 {
			get;
			private set;
		}
		public static string no9916 {
			get;
			private set;
		}
		public static string no9917 {
			get;
			private set;
		}
		public static string no9918 {
			get;
			private set;
		}
		public static string no9919 {
			get;
			private set;
		}
		public static string no9920 {
			get;
			private set;
		}
		public static string no9921 {
			get;
			private set;
		}
		public static string no9922 {
			get;
			private set;
		}
		public static string no9923 {
			get;
			private set;
		}
		public static string no9924 {
			get;
			private set;
		}
		public static string no9925 {
			get;
			private set;
		}
		public static string no9926 {
			get;
			private set;
		}
		public static string no9927 {
			get;
			private set;
		}
		public static string no9928 {
			get;
			private set;
		}
		public static string no9929 {
			get;
			private set;
		}
		public static string no9930 {
			get;
			private set;
		}
		public static string no9931 {
			get;
			private set;
		}
		public static string no9932 {
			get;
			private set;
		}
		public static string no9933 {
			get;
			private set;
		}
		public static string no9934 {
			get;
			private set;
		}
		public static string no9935 {
			get;
			private set;
		}
		public static string no9936 {
			get;
			private set;
		}
		public static string no9937 {
			get;
			private set;
		}
		public static string no9938 {
			get;
			private set;
		}
		public static string no9939 {
			get;
			private set;
		}
		public static string no9940 {
			get;
			private set;
		}
		/// <summary>
		/// Renaming a property changes the identifier that every reader compiles against, so all
		/// references must change together.
		/// </summary>
		public static string no9941 {
			get;
			private set;
		}
		public static string no9942 {
			get;
			private set;
		}
		public static string no9943 {
			get;
			private set;
		}
		public static string no9944 {
			get;
			private set;
		}
		public static string no9945 {
			get;
			private set;
		}
		public static string no9946 {
			get;
			private set;
		}
		public static string no9947 {
			get;
			private set;
		}
		public static string no9948 {
			get;
			private set;
		}
		public static string no9949 {
			get;
			private set;
		}
		public static string no9950 {
			get;
			private set;
		}
		public static string no9951 {
			get;
			private set;
		}
		public static string no9952 {
			get;
			private set;
		}
		public static string no9953 {
			get;
			private set;
		}
		public static string no9954 {
			get;
			private set;
		}
		public static string no9955 {
			get;
			private set;
		}
		public static string no9956 {
			get;
			private set;
		}
		public static string no9957 {
			get;
			private set;
		}
		public static string no9958 {
			get;
			private set;
		}
		public static string no9959 {
			get;
			private set;
		}
		public static string no9960 {
			get;
			private set;
		}
		public static string no9961 {
			get;
			private set;
		}
		public static string no9962 {
			get;
			private set;
		}
		public static string no9963 {
			get;
			private set;
		}
		public static string no9964 {
			get;
			private set;
		}
		public static string no9965 {
			get;
			private set;
		}
		public static string no9966 {
			get;
			private set;
		}
		public static string no9967 {
			get;
			private set;
		}
		public static string no9968 {
			get;
			private set;
		}
		public static string no9969 {
			get;
			private set;
		}
		public static string no9970 {
			get;
			private set;
		}
		public static string no9971 {
			get;
			private set;
		}
		public static string no9972 {
			get;
			private set;
		}
		public static string no9973 {
			get;
			private set;
		}
		public static string no9974 {
			get;
			private set;
		}
		public static string no9975 {
			get;
			private set;
		}
		public static string no9976 {
			get;
			private set;
		}
		public static string no9977 {
			get;
			private set;
		}
		public static string no9978 {
			get;
			private set;
		}
		public static string no9979 {
			get;
			private set;
		}
		public static string no9980 {
			get;
			private set;
		}
		public static string no9981 {
			get;
			private set;
		}
		public static string no9982 {
			get;
			private set;
		}
		public static string no9983 {
			get;
			private set;
		}
		public static string no9984 {
			get;
			private set;
		}
		public static string no9985 {
			get;
			private set;
		}
		public static string no9986 {
			get;
			private set;
		}
		public static string no9987 {
			get;
			private set;
		}
		public static string no9988 {
			get;
			private set;
		}
		public static string no9989 {
			get;
			private set;
		}
		public static string no9990 {
			get;
			private set;
		}
		public static string no9991 {
			get;
			private set;
		}
		public static string no9992 {
			get;
			private set;
		}
		public static string no9993 {
			get;
			private set;
		}
		public static string no9994 {
			get;
			private set;
		}
		public static string no9995 {
			get;
			private set;
		}
		public static string no9996 {
			get;
			private set;
		}
		public static string no9997 {
			get;
			private set;
		}
		public static string no9998 {
			get;
			private set;
		}
		public static string no9999 {
			get;
			private set;
		}
		/// <summary>
		/// The suffix grows to five digits here. To the compiler these names are unrelated
		/// identifiers, so no ordering or arithmetic on the number links no9999 to no10000.
		/// </summary>
		public static string no10000 {
			get;
			private set;
		}
		public static string no10001 {
			get;
			private set;
		}
		public static string no10002 {
			get;
			private set;
		}
		public static string no10003 {
			get;
			private set;
		}
		public static string no10004 {
			get;
			private set;
		}
		public static string no10005 {
			get;
			private set;
		}
		public static string no10006 {
			get;
			private set;
		}
		public static string no10007 {
			get;
			private set;
		}
		public static string no10008 {
			get;
			private set;
		}
		public static string no10009 {
			get;
			private set;
		}
		public static string no10010 {
			get;
			private set;
		}
		public static string no10011 {
			get;
			private set;
		}
		public static string no10012 {
			get;
			private set;
		}
		public static string no10013 {
			get;
			private set;
		}
		public static string no10014 {
			get;
			private set;
		}
		public static string no10015 {
			get;
			private set;
		}
		public static string no10016 {
			get;
			private set;
		}
		public static string no10017 {
			get;
			private set;
		}
		public static string no10018 {
			get;
			private set;
		}
		public static string no10019 {
			get;
			private set;
		}
		public static string no10020 {
			get;
			private set;
		}
		public static string no10021 {
			get;
			private set;
		}
		public static string no10022 {
			get;
			private set;
		}
		public static string no10023 {
			get;
			private set;
		}
		public static string no10024 {
			get;
			private set;
		}
		public static string no10025 {
			get;
			private set;
		}
		public static string no10026 {
			get;
			private set;
		}
		public static string no10027 {
			get;
			private set;
		}
		public static string no10028 {
			get;
			private set;
		}
		public static string no10029 {
			get;
			private set;
		}
		public static string no10030 {
			get;
			private set;
		}
		public static string no10031 {
			get;
			private set;
		}
		public static string no10032 {
			get;
			private set;
		}
		public static string no10033 {
			get;
			private set;
		}
		public static string no10034 {
			get;
			private set;
		}
		public static string no10035 {
			get;
			private set;
		}
		public static string no10036 {
			get;
			private set;
		}
		public static string no10037 {
			get;
			private set;
		}
		public static string no10038 {
			get;
			private set;
		}
		public static string no10039 {
			get;
			private set;
		}
		public static string no10040 {
			get;
			private set;
		}
		public static string no10041 {
			get;
			private set;
		}
		public static string no10042 {
			get;
			private set;
		}
		public static string no10043 {
			get;
			private set;
		}
		public static string no10044 {
			get;
			private set;
		}
		public static string no10045 {
			get;
			private set;
		}
		public static string no10046 {
			get;
			private set;
		}
		public static string no10047 {
			get;
			private set;
		}
		public static string no10048 {
			get;
			private set;
		}
		public static string no10049 {
			get;
			private set;
		}
		public static string no10050 {
			get;
			private set;
		}
		public static string no10051 {
			get;
			private set;
		}
		public static string no10052 {
			get;
			private set;
		}
		public static string no10053 {
			get;
			private set;
		}
		public static string no10054 {
			get;
			private set;
		}
		public static string no10055 {
			get;
			private set;
		}
		public static string no10056 {
			get;
			private set;
		}
		public static string no10057 {
			get;
			private set;
		}
		public static string no10058 {
			get;
			private set;
		}
		public static string no10059 {
			get;
			private set;
		}
		public static string no10060 {
			get;
			private set;
		}
		public static string no10061 {
			get;
			private set;
		}
		public static string no10062 {
			get;
			private set;
		}
		public static string no10063 {
			get;
			private set;
		}
		public static string no10064 {
			get;
			private set;
		}
		public static string no10065 {
			get;
			private set;
		}
		public static string no10066 {
			get;
			private set;
		}
		public static string no10067 {
			get;
			private set;
		}
		public static string no10068 {
			get;
			private set;
		}
		public static string no10069 {
			get;
			private set;
		}
		public static string no10070 {
			get;
			private set;
		}
		public static string no10071 {
			get;
			private set;
		}
		public static string no10072 {
			get;
			private set;
		}
		public static string no10073 {
			get;
			private set;
		}
		public static string no10074 {
			get;
			private set;
		}
		public static string no10075 {
			get;
			private set;
		}
		public static string no10076 {
			get;
			private set;
		}
		public static string no10077 {
			get;
			private set;
		}
		public static string no10078 {
			get;
			private set;
		}
		public static string no10079 {
			get;
			private set;
		}
		public static string no10080 {
			get;
			private set;
		}
		public static string no10081 {
			get;
			private set;
		}
		public static string no10082 {
			get;
			private set;
		}
		public static string no10083 {
			get;
			private set;
		}
		public static string no10084 {
			get;
			private set;
		}
		public static string no10085 {
			get;
			private set;
		}
		public static string no10086 {
			get;
			private set;
		}
		public static string no10087 {
			get;
			private set;
		}
		public static string no10088 {
			get;
			private set;
		}
		public static string no10089 {
			get;
			private set;
		}
		public static string no10090 {
			get;
			private set;
		}
		public static string no10091 {
			get;
			private set;
		}
		public static string no10092 {
			get;
			private set;
		}
		public static string no10093 {
			get;
			private set;
		}
		public static string no10094 {
			get;
			private set;
		}
		public static string no10095 {
			get;
			private set;
		}
		public static string no10096 {
			get;
			private set;
		}
		public static string no10097 {
			get;
			private set;
		}
		public static string no10098 {
			get;
			private set;
		}
		public static string no10099 {
			get;
			private set;
		}
		public static string no10100 {
			get;
			private set;
		}
		public static string no10101 {
			get;
			private set;
		}
		public static string no10102 {
			get;
			private set;
		}
		public static string no10103 {
			get;
			private set;
		}
		public static string no10104 {
			get;
			private set;
		}
		public static string no10105 {
			get;
			private set;
		}
		public static string no10106 {
			get;
			private set;
		}
		public static string no10107 {
			get;
			private set;
		}
		public static string no10108 {
			get;
			private set;
		}
		public static string no10109 {
			get;
			private set;
		}
		public static string no10110 {
			get;
			private set;
		}
		public static string no10111 {
			get;
			private set;
		}
		public static string no10112 {
			get;
			private set;
		}
		public static string no10113 {
			get;
			private set;
		}
		public static string no10114 {
			get;
			private set;
		}
		public static string no10115 {
			get;
			private set;
		}
		public static string no10116 {
			get;
			private set;
		}
		public static string no10117 {
			get;
			private set;
		}
		public static string no10118 {
			get;
			private set;
		}
		public static string no10119 {
			get;
			private set;
		}
		public static string no10120 {
			get;
			private set;
		}
		public static string no10121 {
			get;
			private set;
		}
		public static string no10122 {
			get;
			private set;
		}
		public static string no10123 {
			get;
			private set;
		}
		public static string no10124 {
			get;
			private set;
		}
		public static string no10125 {
			get;
			private set;
		}
		public static string no10126 {
			get;
			private set;
		}
		public static string no10127 {
			get;
			private set;
		}
		public static string no10128 {
			get;
			private set;
		}
		public static string no10129 {
			get;
			private set;
		}
		public static string no10130 {
			get;
			private set;
		}
		public static string no10131 {
			get;
			private set;
		}
		public static string no10132 {
			get;
			private set;
		}
		public static string no10133 {
			get;
			private set;
		}
		public static string no10134 {
			get;
			private set;
		}
		public static string no10135 {
			get;
			private set;
		}
		public static string no10136 {
			get;
			private set;
		}
		public static string no10137 {
			get;
			private set;
		}
		public static string no10138 {
			get;
			private set;
		}
		public static string no10139 {
			get;
			private set;
		}
		public static string no10140 {
			get;
			private set;
		}
		public static string no10141 {
			get;
			// Before any assignment the value is null, since string is a reference type and the
			// backing field starts at its default. Concatenating it then acts like an empty
			// string, while reading its Length throws a NullReferenceException.
			private set;
		}
		public static string no10142 {
			get;
			private set;
		}
		public static string no10143 {
			get;
			private set;
		}
		public static string no10144 {
			get;
			private set;
		}
		public static string no10145 {
			get;
			private set;
		}
		public static string no10146 {
			get;
			private set;
		}
		public static string no10147 {
			get;
			private set;
		}
		public static string no10148 {
			get;
			private set;
		}
		public static string no10149 {
			get;
			private set;
		}
		public static string no10150 {
			get;
			private set;
		}
		public static string no10151 {
			get;
			private set;
		}
		public static string no10152 {
			get;
			private set;
		}
		public static string no10153 {
			get;
			private set;
		}
		public static string no10154 {
			get;
			private set;
		}
		public static string no10155 {
			get;
			private set;
		}
		public static string no10156 {
			get;
			private set;
		}
		public static string no10157 {
			get;
			private set;
		}
		public static string no10158 {
			get;
			private set;
		}
		public static string no10159 {
			get;
			private set;
		}
		public static string no10160 {
			get;
			private set;
		}
		public static string no10161 {
			get;
			private set;
		}
		public static string no10162 {
			get;
			private set;
		}
		public static string no10163 {
			get;
			private set;
		}
		public static string no10164 {
			get;
			private set;
		}
		public static string no10165 {
			get;
			private set;
		}
		public static string no10166 {
			get;
			private set;
		}
		public static string no10167 {
			get;
			private set;
		}
		public static string no10168 {
			get;
			private set;
		}
		public static string no10169 {
			get;
			private set;
		}
		public static string no10170 {
			get;
			private set;
		}
		public static string no10171 {
			get;
			private set;
		}
		public static string no10172 {
			get;
			private set;
		}
		public static string no10173 {
			get;
			private set;
		}
		public static string no10174 {
			get;
			private set;
		}
		public static string no10175 {
			get;
			private set;
		}
		public static string no10176 {
			get;
			private set;
		}
		public static string no10177 {
			get;
			private set;
		}
		public static string no10178 {
			get;
			private set;
		}
		public static string no10179 {
			get;
			private set;
		}
		public static string no10180 {
			get;
			private set;
		}
		public static string no10181 {
			get;
			private set;
		}
		public static string no10182 {
			get;
			private set;
		}
		public static string no10183 {
			get;
			private set;
		}
		public static string no10184 {
			get;
			private set;
		}
		public static string no10185 {
			get;
			private set;
		}
		public static string no10186 {
			get;
			private set;
		}
		public static string no10187 {
			get;
			private set;
		}
		public static string no10188 {
			get;
			private set;
		}
		public static string no10189 {
			get;
			private set;
		}
		public static string no10190 {
			get;
			private set;
		}
		public static string no10191 {
			get;
			private set;
		}
		public static string no10192 {
			get;
			private set;
		}
		public static string no10193 {
			get;
			private set;
		}
		public static string no10194 {
			get;
			private set;
		}
		public static string no10195 {
			get;
			private set;
		}
		public static string no10196 {
			get;
			private set;
		}
		public static string no10197 {
			get;
			private set;
		}
		public static string no10198 {
			get;
			private set;
		}
		public static string no10199 {
			get;
			private set;
		}
		public static string no10200 {
			get;
			private set;
		}
		public static string no10201 {
			get;
			private set;
		}
		public static string no10202 {
			get;
			private set;
		}
		public static string no10203 {
			get;
			private set;
		}
		public static string no10204 {
			get;
			private set;
		}
		public static string no10205 {
			get;
			private set;
		}
		public static string no10206 {
			get;
			private set;
		}
		public static string no10207 {
			get;
			private set;
		}
		public static string no10208 {
			get;
			private set;
		}
		public static string no10209 {
			get;
			private set;
		}
		public static string no10210 {
			get;
			private set;
		}
		public static string no10211 {
			get;
			private set;
		}
		public static string no10212 {
			get;
			private set;
		}
		public static string no10213 {
			get;
			private set;
		}
		public static string no10214 {
			get;
			private set;
		}
		public static string no10215 {
			get;
			private set;
		}
		public static string no10216 {
			get;
			private set;
		}
		public static string no10217 {
			get;
			private set;
		}
		public static string no10218 {
			get;
			private set;
		}
		public static string no10219 {
			get;
			private set;
		}
		public static string no10220 {
			get;
			private set;
		}
		public static string no10221 {
			get;
			private set;
		}
		public static string no10222 {
			get;
			private set;
		}
		public static string no10223 {
			get;
			private set;
		}
		public static string no10224 {
			get;
			private set;
		}
		public static string no10225 {
			get;
			private set;
		}
		public static string no10226 {
			get;
			private set;
		}
		public static string no10227 {
			get;
			private set;
		}
		public static string no10228 {
			get;
			private set;
		}
		public static string no10229 {
			get;
			private set;
		}
		public static string no10230 {
			get;
			private set;
		}
		public static string no10231 {
			get;
			private set;
		}
		public static string no10232 {
			get;
			private set;
		}
		public static string no10233 {
			get;
			private set;
		}
		public static string no10234 {
			get;
			private set;
		}
		public static string no10235 {
			get;
			private set;
		}
		public static string no10236 {
			get;
			private set;
		}
		public static string no10237 {
			get;
			private set;
		}
		public static string no10238 {
			get;
			private set;
		}
		public static string no10239 {
			get;
			private set;
		}
		public static string no10240 {
			get;
			private set;
		}
		public static string no10241 {
			get;
			private set;
		}
		public static string no10242 {
			get;
			private set;
		}
		public static string no10243 {
			get;
			private set;
		}
		public static string no10244 {
			get;
			private set;
		}
		public static string no10245 {
			get;
			private set;
		}
		public static string no10246 {
			get;
			private set;
		}
		public static string no10247 {
			get;
			private set;
		}
		public static string no10248 {
			get;
			private set;
		}
		public static string no10249 {
			get;
			private set;
		}
		public static string no10250 {
			get;
			private set;
		}
		public static string no10251 {
			get;
			private set;
		}
		public static string no10252 {
			get;
			private set;
		}
		public static string no10253 {
			get;
			private set;
		}
		public static string no10254 {
			get;
			private set;
		}
		public static string no10255 {
			get;
			private set;
		}
		public static string no10256 {
			get;
			private set;
		}
		public static string no10257 {
			get;
			private set;
		}
		public static string no10258 {
			get;
			private set;
		}
		public static string no10259 {
			get;
			private set;
		}
		public static string no10260 {
			get;
			private set;
		}
		public static string no10261 {
			get;
			private set;
		}
		public static string no10262 {
			get;
			private set;
		}
		public static string no10263 {
			get;
			private set;
		}
		public static string no10264 {
			get;
			private set;
		}
		public static string no10265 {
			get;
			private set;
		}
		public static string no10266 {
			get;
			private set;
		}
		public static string no10267 {
			get;
			private set;
		}
		public static string no10268 {
			get;
			private set;
		}
		public static string no10269 {
			get;
			private set;
		}
		public static string no10270 {
			get;
			private set;
		}
		public static string no10271 {
			get;
			private set;
		}
		public static string no10272 {
			get;
			private set;
		}
		public static string no10273 {
			get;
			private set;
		}
		public static string no10274 {
			get;
			private set;
		}
		public static string no10275 {
			get;
			private set;
		}
		public static string no10276 {
			get;
			private set;
		}
		public static string no10277 {
			get;
			private set;
		}
		public static string no10278 {
			get;
			private set;
		}
		public static string no10279 {
			get;
			private set;
		}
		public static string no10280 {
			get;
			private set;
		}
		public static string no10281 {
			get;
			private set;
		}
		public static string no10282 {
			get;
			private set;
		}
		public static string no10283 {
			get;
			private set;
		}
		public static string no10284 {
			get;
			private set;
		}
		public static string no10285 {
			get;
			private set;
		}
		public static string no10286 {
			get;
			private set;
		}
		public static string no10287 {
			get;
			private set;
		}
		public static string no10288 {
			get;
			private set;
		}
		public static string no10289 {
			get;
			private set;
		}
		public static string no10290 {
			get;
			private set;
		}
		public static string no10291 {
			get;
			private set;
		}
		public static string no10292 {
			get;
			private set;
		}
		public static string no10293 {
			get;
			private set;
		}
		public static string no10294 {
			get;
			private set;
		}
		/// <summary>
		/// This is the last property in the block. A new entry should follow the same get and
		/// private set form so that only TEXT can assign it.
		/// </summary>
		public static string no10295 {
			get;
			private set;
		}
	}
}
